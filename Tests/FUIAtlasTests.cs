/*
 * Checks that FUIAtlas.Get finds a sprite by name in mSprites, past a null entry, and gives null
 * for a name not there.
 */
using UnityEngine;
using Xunit;

public class FUIAtlasTests : Scene
{
	[Fact]
	public void GetFindsASpriteByNameAndGivesNullForAnUnknownName()
	{
		FUIAtlas atlas = new GameObject("icons").AddComponent<FUIAtlas>();
		Sprite sword = new Sprite { name = "sword" };
		atlas.mSprites = new[] { new Sprite { name = "shield" }, null, sword };
		Assert.Same(sword, atlas.Get("sword"));
		Assert.Null(atlas.Get("bow"));
	}
}
