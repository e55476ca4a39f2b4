// Stand-in for the engine's message dispatch: Awake/OnEnable/OnDisable/OnDestroy on activation changes, and messages by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		internal static void Added(Component c)
		{
			if (c is MonoBehaviour mb && c.go.activeInHierarchy)
			{
				Wake(mb);
			}
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messenger.Send(mb, "Awake", null);
			}
			if (mb.enabled && !mb.destroyed && mb.go.activeInHierarchy)
			{
				Messenger.Send(mb, "OnEnable", null);
			}
		}

		static void Sleep(MonoBehaviour mb)
		{
			if (mb.awoken && mb.enabled)
			{
				Messenger.Send(mb, "OnDisable", null);
			}
			mb.StopAllCoroutines();
		}

		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			if (go.activeInHierarchy == wasActive)
			{
				return;
			}
			foreach (Transform t in go.transform.AllInHierarchy().ToList())
			{
				if (t.go == go || t.go.activeSelfFlag)
				{
					ActivationChangedSelf(t.go, wasActive, false);
				}
			}
		}

		internal static void ActivationChangedSelf(GameObject go, bool wasActive)
		{
			ActivationChangedSelf(go, wasActive, true);
		}

		static void ActivationChangedSelf(GameObject go, bool wasActive, bool check)
		{
			bool now = go.activeInHierarchy;
			if (check && now == wasActive)
			{
				return;
			}
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (mb.destroyed)
				{
					continue;
				}
				if (now)
				{
					Wake(mb);
				}
				else
				{
					Sleep(mb);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || b.go == null || !b.go.activeInHierarchy)
			{
				return;
			}
			if (mb.enabled)
			{
				Wake(mb);
			}
			else if (mb.awoken)
			{
				Messenger.Send(mb, "OnDisable", null);
			}
		}

		internal static void Removed(Component c, bool wasActive)
		{
			if (!(c is MonoBehaviour mb))
			{
				return;
			}
			if (wasActive && mb.awoken && mb.enabled)
			{
				Messenger.Send(mb, "OnDisable", null);
			}
			if (mb.awoken)
			{
				Messenger.Send(mb, "OnDestroy", null);
			}
			mb.StopAllCoroutines();
			mb.CancelInvoke();
		}
	}

	internal static class Messenger
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Methods(Type type, string name)
		{
			if (!cache.TryGetValue((type, name), out MethodInfo[] found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1));
				}
				found = list.ToArray();
				cache[(type, name)] = found;
			}
			return found;
		}

		internal static MethodInfo FindMethod(Type type, string name, object arg)
		{
			MethodInfo[] ms = Methods(type, name);
			return ms.FirstOrDefault(m => arg != null && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
				?? ms.FirstOrDefault(m => m.GetParameters().Length == (arg == null ? 0 : 1))
				?? ms.FirstOrDefault(m => m.GetParameters().Length == 1 && arg == null && !m.GetParameters()[0].ParameterType.IsValueType)
				?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
		}

		// Calls the method by name as Unity's messages do; an exception is logged and the frame goes on.
		internal static bool Send(Component target, string name, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), name, arg);
			if (m == null)
			{
				return false;
			}
			try
			{
				object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
				object result = m.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy)
				{
					mb.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return true;
		}
	}

	internal static class TypeFinder
	{
		static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>();

		internal static Type Find(string name)
		{
			if (cache.TryGetValue(name, out Type found))
			{
				return found;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				found = types.FirstOrDefault(t => (t.FullName == name || t.Name == name) && typeof(Object).IsAssignableFrom(t));
				if (found != null)
				{
					break;
				}
			}
			if (found != null)
			{
				cache[name] = found;
			}
			return found;
		}
	}
}
