/*
 * Replaces each skin in the selector with a runtime copy parented under this object, selects a
 * skin and turns on SkinManager's runtime update flag. Edits to the copies leave the original skin
 * objects unchanged.
 */
using UnityEngine;
using UniSkin;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/DebugSkinColor")]
	public class DebugSkinColor : MonoBehaviour
	{
		public SkinSelector skinSelector;

		void Awake()
		{
			var skins = skinSelector.Skins;

			for ( int i = 0; i < skins.Count; i++ )
			{
				var skin = skins[ i ];

				// Null entries stay null in the list.
				if ( skin != null )
				{
					skins[ i ] = Instantiate( skin, transform );
				}
			}

			skinSelector.SelectSkin();

			SkinManager.Instance.debug_updateSkinInRuntime = true;
		}
	}
}
