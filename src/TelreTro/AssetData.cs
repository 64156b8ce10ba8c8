using System.Collections.Generic;
using UnityEngine;

namespace TelreTro
{
	/// <summary>
	/// A loaded asset bundle: its id and the AssetItem prefabs it holds.
	/// </summary>
	public class AssetData
	{
		public static List<AssetData> all = new List<AssetData>();

		public int id;
		public List<AssetItem> prefabs = new List<AssetItem>();

		/// <summary>
		/// Loads the bundle as it comes, with no decryption. A bundle loaded again replaces
		/// the one with its id.
		/// </summary>
		public static void LoadEncrypted(int id, byte[] bytes)
		{
			var bundle = AssetBundle.LoadFromMemory(bytes);
			var data = new AssetData { id = id };
			foreach (var prefab in bundle.LoadAllAssets<GameObject>())
			{
				var item = prefab.GetComponent<AssetItem>();
				if (item) data.prefabs.Add(item);
			}
			bundle.Unload(false);
			all.RemoveAll(x => x.id == id);
			all.Add(data);
		}
	}
}

/// <summary>
/// A prefab of an asset bundle: its id, type (AssetTypes) and preview picture.
/// </summary>
public class AssetItem : Base
{
	public int id;
	public string type = string.Empty;
	public Sprite preview;
}

/// <summary>
/// A part of the player's character (body, face, hair); joint is where the next part is attached.
/// </summary>
public class CharacterItem : AssetItem
{
	public Transform joint;
}
