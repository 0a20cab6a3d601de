/*
 * Keeps a list of the ball items currently registered; the first BallItemManager to wake serves it
 * through Instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SnakeBalls
{
	/// <summary>
	/// The ball items on the track; each item registers itself while active.
	/// </summary>
	[AddComponentMenu("SnakeBalls/BallItemManager")]
	public class BallItemManager : MonoBehaviour
	{
		readonly List<BallItem> ballitems = new List<BallItem>();

		static BallItemManager instance;
		public static BallItemManager Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Returns the live list itself, not a copy: callers see later changes, and any change they
		/// make lands here.
		/// </summary>
		public List<BallItem> BallItems
		{
			get
			{
				return ballitems;
			}
		}

		public void Register(BallItem ballitem)
		{
			// No duplicate check; each Unregister call removes one occurrence.
			ballitems.Add(ballitem);
		}

		public void Unregister(BallItem ballitem)
		{
			ballitems.Remove(ballitem);
		}

		void Awake()
		{
			if (instance == null)
			{
				instance = this;
			}
			else
			{
				Debug.LogWarning("A singleton can only be instantiated once!");
				Destroy(gameObject);
			}
		}

		void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
