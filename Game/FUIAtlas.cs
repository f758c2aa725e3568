/*
 * Looks up sprites by name in the serialized mSprites array, building a name-keyed dictionary on
 * the first Get call and reusing it afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class FUIAtlas : MonoBehaviour {
	
	[System.NonSerialized]
	private Dictionary<string, Sprite> mCache = null;
	
	public Sprite[] mSprites;

	void initCache() {
		mCache = new Dictionary<string, Sprite>(mSprites.Length);

		foreach(Sprite sprite in mSprites) {
			if (sprite == null) {
				Debug.LogError("atlas have empty sprite,  atlas == " + gameObject.name);
			}
			else {
				// Assigning through the indexer lets a later sprite with a duplicate name replace
				// the earlier one instead of throwing.
				mCache[sprite.name] = sprite;
			}
		}
	}

	public Sprite Get(string name) {
		Sprite sprite = null;
		if (mCache == null) {
			initCache();
		}

		mCache.TryGetValue(name, out sprite);
		if (sprite == null) {
			Debug.LogError("get sprite can not find atlas == " + gameObject.name + " iconName == " + name);
		}
		return sprite;
	}
	
}
