// The namespaces that the files of this folder import (using UI; using Util;). The classes they use from them
// (Layout2D, UIGauge, Float and the like) stand in the global namespace, where their other callers reach them.
namespace UI
{
}

namespace Util
{
}
