/*
 * Stores serialized records of which texture properties each material uses and which mesh each
 * mesh filter, particle renderer or skinned mesh renderer uses, each paired with string keys and
 * names. The component only carries data. ExecuteInEditMode makes it run in the editor too, and
 * Unity serializes both arrays with the object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AssetBundleDependencies : MonoBehaviour {
	[System.Serializable]
	public class TextureDependencies {
		public Material material;
		public string[] property;
		public string[] textureKeys;
		public string[] textureNames;

		public TextureDependencies(Material _material, string[] _property, string[] _texs, string[] _names){
			material = _material;
			property = _property;
			textureKeys = _texs;
			textureNames = _names;
		}
	}

	[System.Serializable]
	public class MeshDependencies {
		public MeshFilter meshFilter;
		public ParticleSystemRenderer particleRender;
		public SkinnedMeshRenderer skinnedRender;
		public string meshKey;
		public string meshName;
		public string objName;
		public string weakKey;
		/// <summary>
		/// Each constructor fills exactly one of the three component references and leaves the
		/// other two null, so a record is told apart by which reference is set.
		/// </summary>
		public MeshDependencies(MeshFilter _filter, string _mesh, string _name, string _objName){
			meshFilter = _filter;
			meshKey = _mesh;
			meshName = _name;
			objName = _objName;
			// Joins key and name with an underscore, so key "a" and name "b" give "a_b".
			weakKey = meshKey + "_" + meshName;
		}
		public MeshDependencies(ParticleSystemRenderer _particleRender, string _mesh, string _name, string _objName){
			particleRender = _particleRender;
			meshKey = _mesh;
			meshName = _name;
			objName = _objName;
			weakKey = meshKey + "_" + meshName;
		}
		public MeshDependencies(SkinnedMeshRenderer _skinnedRender, string _mesh, string _name, string _objName){
			skinnedRender = _skinnedRender;
			meshKey = _mesh;
			meshName = _name;
			objName = _objName;
			weakKey = meshKey + "_" + meshName;
		}
	}

	[SerializeField]
	public TextureDependencies[] textures;

	[SerializeField]
	public MeshDependencies[] meshes;


	
}
