/*
 * Checks Level 1's grid with the scene loaded but not playing, as the editor sees it. It covers
 * the 35 tiles' coordinates and placement, the restyling of straight pieces, the camera fit and
 * locked tiles snapping back. It also covers how each tile's setters drive its sprite, its
 * rotation, its overlay children and the single start and end. Tile reads nodes as GridWidth * y +
 * x, the same row-major order the first loop checks.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The grid and its tiles, set up in edit mode as in the editor.
public class GridTests : Play
{
	[Fact]
	public void GridBuildsTilesRespritesFitsCameraAndKeepsLockedTiles()
	{
		Load("Level 1", false);
		Assert.Equal(35, Grid.nodes.Length);
		for (int i = 0; i < 35; i++) {
			NodeManager tile = Grid.nodes[i].GetComponent<NodeManager>();
			// Row-major, seven to a row: i = 9 gives x = 2, y = 1.
			int x = i % 7, y = i / 7;
			Assert.Equal(new Vector2(x, y), tile.gridCoord);
			// Tiles sit two units apart and rows grow downward, so tile (2, 1) is at (4, -2, 0).
			Assert.True(tile.transform.position == new Vector3(2 * x, -2 * y, 0));
			if (x == 0 || y == 0 || x == 6 || y == 4) Assert.Equal(GridSystem.TrackType.Blank, tile.Type);
		}

		Sprite straight = new Sprite { name = "new straight" };
		Grid.StraightTrack = straight;
		Assert.Same(straight, Tile(2, 1).GetComponent<SpriteRenderer>().sprite);
		// Only tiles already holding straight track take the new sprite, and tile (3, 1) holds
		// other track.
		Assert.NotSame(straight, Tile(3, 1).GetComponent<SpriteRenderer>().sprite);

		// 7 x 5 tiles at aspect 16:9: the width needs a half height under 5, so the height rules.
		Assert.True(Grid.gridCamera.transform.position == new Vector3(6, -4, -10));
		Assert.Equal(5, Grid.gridCamera.orthographicSize);
		Grid.gridCamera.aspect = 1;
		Grid.UpdateCamera();
		// At aspect 1 the width rules instead: half of the 14 units across is 7.
		Assert.Equal(7, Grid.gridCamera.orthographicSize);

		Transform moved = Tile(2, 2).transform, stored = Tile(3, 2).transform;
		stored.position = new Vector3(0, 9, 0);
		// Records each tile's current spot. Once tiles are locked, a moved tile returns to its
		// recorded spot: (4, -4) for tile (2, 2), and (0, 9) for the tile moved before recording.
		Grid.UpdateTileLocations();
		Grid.LockTiles = true;
		moved.position = new Vector3(0, 7, 0);
		Engine.Step(Step);
		Assert.True(moved.position == new Vector3(4, -4, 0));
		Assert.True(stored.position == new Vector3(0, 9, 0));
	}

	[Fact]
	public void TileFieldsSetSpritesOverlaysAndOneStartAndEnd()
	{
		Load("Level 1", false);
		NodeManager tile = Tile(2, 2);
		tile.Type = GridSystem.TrackType.Turn;
		tile.Dir = GridSystem.TrackDir.East;
		Assert.Equal("turn track", tile.GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal(270, tile.transform.rotation.eulerAngles.z, 3);
		tile.Terrain = GridSystem.TerrainType.Desert;
		tile.Locked = true;
		tile.Star = true;
		tile.AnimalOverlay = true;
		Assert.Equal(new[] { "cow(Clone)", "desert(Clone)", "lock(Clone)", "star(Clone)" }, Children(tile));
		// The overlays stay upright even though the tile is turned 270 degrees.
		Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(0, tile.transform.GetChild(i).rotation.eulerAngles.z, 3));

		tile.StartNode = true;
		tile.EndNode = true;
		// Level 1 already has its start at (1, 1) and its end at (5, 3), so both sets are ignored
		// until those are cleared.
		Assert.False(tile.StartNode || tile.EndNode);
		Tile(1, 1).StartNode = false;
		Tile(5, 3).EndNode = false;
		tile.StartNode = true;
		Assert.Contains("start(Clone)", Children(tile));
		tile.EndNode = true;
		// Taking the end clears the start, so one tile does not hold both.
		Assert.False(tile.StartNode);
		Assert.Equal(new[] { "cow(Clone)", "desert(Clone)", "end(Clone)", "lock(Clone)", "star(Clone)" }, Children(tile));

		tile.Star = false;
		Object.DestroyImmediate(tile.transform.GetChild(2).gameObject);	// the cow
		tile.ApplyEditorChanges();
		// Rebuilds the overlays from the fields, bringing back the removed cow and dropping the
		// star; a second call adds no duplicates.
		tile.ApplyEditorChanges();
		Assert.Equal(new[] { "cow(Clone)", "desert(Clone)", "end(Clone)", "lock(Clone)" }, Children(tile));
	}
}
