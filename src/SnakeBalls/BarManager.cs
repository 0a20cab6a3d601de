/*
 * Tracks the registered bars in one list, exposed through Bars and through the first BarManager's
 * Instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SnakeBalls
{
	/// <summary>
	/// The bars on the track; each bar registers itself while active.
	/// </summary>
	[AddComponentMenu("SnakeBalls/BarManager")]
	public class BarManager : MonoBehaviour
	{
		readonly List<Bar> bars = new List<Bar>();

		static BarManager instance;
		public static BarManager Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Returns the list itself, so a caller iterating it with foreach must not let Register or
		/// Unregister run meanwhile, or the loop throws.
		/// </summary>
		public List<Bar> Bars
		{
			get
			{
				return bars;
			}
		}

		public void Register(Bar bar)
		{
			bars.Add(bar);
		}

		public void Unregister(Bar bar)
		{
			bars.Remove(bar);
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
