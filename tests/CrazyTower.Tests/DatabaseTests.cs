using System.Collections.Generic;
using CrazyTowerDatabase;
using GameTables;
using Xunit;

namespace CrazyTower.Tests
{
	public class DatabaseTests
	{
		// J3: what one run stores, the next run (a fresh store on the same folder) reads back.
		[Fact]
		public void FloorsStoredInOneRunAreReadInTheNext()
		{
			GameData.NewFolder();
			FloorEntityManager.SaveEntities(new List<FloorEntity>
			{
				new FloorEntity { floor_id = "10", floor_seq = 2, dimension = 0, floor_type = 1 },
				new FloorEntity { floor_id = "11", floor_seq = 1, dimension = 0, floor_type = 6 },
				new FloorEntity { floor_id = "10", floor_seq = 1, dimension = 1, floor_type = 1 },
			});
			DatabaseFactory.CloseDatabase();

			List<FloorEntity> dim0 = FloorEntityManager.GetEntities(0);
			Assert.Equal(new[] { "11", "10" }, dim0.ConvertAll(f => f.floor_id));
			Assert.Equal(2, FloorEntityManager.GetEntity("10", 0).floor_seq);
			Assert.Single(FloorEntityManager.GetLoverFloor());
		}
	}
}
