using System.Collections.Generic;
using Xunit;

namespace Project2.Tests
{
	// Citizens, workers and tourists walk the town's roads along AStar paths (MapManager fills its path map).
	public class PathSearchTests
	{
		static AStar OpenMap(int size)
		{
			AStar search = new AStar();
			search.CreatePathMap(size, size);
			search.CreateArray();
			for (int x = 0; x < size; x++)
				for (int z = 0; z < size; z++)
					search.SetPathMap(x, z, 0);
			return search;
		}

		[Fact]
		public void FindsAPathAroundAWallAndNoneToAWalledInGoal()
		{
			AStar search = OpenMap(5);
			for (int z = 0; z < 4; z++)
				search.SetPathMap(2, z, 1);		// a wall across row 2, open only at z = 4
			Assert.True(search.SetStart(0, 0));
			Assert.True(search.SetTarget(4, 0));
			Assert.Equal(AStar.PATH_FOUND, search.FindPath());

			List<S_Coor<int>> path = search.GetPath();
			Assert.Equal(0, path[0].x);
			Assert.Equal(4, path[path.Count - 1].x);
			Assert.Equal(0, path[path.Count - 1].z);
			Assert.Contains(path, step => step.x == 2 && step.z == 4);
			foreach (S_Coor<int> step in path)
				Assert.Equal(0, search.GetPathMap(step.x, step.z));

			search.SetPathMap(2, 4, 1);		// close the gap
			Assert.Equal(AStar.PATH_NONEXISTENT, search.FindPath());
			Assert.False(search.SetTarget(2, 1));	// a blocked tile is no target
		}

		// A path is a shortest one: across this map from corner to corner it takes 8 steps (9 tiles), no detour.
		[Fact]
		public void FindsAShortestPath()
		{
			string[] rows = { "....#", ".....", "##...", "...##", "#...." };
			AStar search = OpenMap(5);
			for (int x = 0; x < 5; x++)
				for (int z = 0; z < 5; z++)
					if (rows[x][z] == '#')
						search.SetPathMap(x, z, 1);
			Assert.True(search.SetStart(0, 0));
			Assert.True(search.SetTarget(4, 4));
			Assert.Equal(AStar.PATH_FOUND, search.FindPath());
			Assert.Equal(9, search.GetPath().Count);
		}
	}
}
