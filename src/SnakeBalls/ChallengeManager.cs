/*
 * Runs challenge mode as a scene singleton. Start subscribes to game-over confirmation and starts
 * the default no-challenge setup. Starting a challenge raises the end event, closes the challenge
 * shop, selects the challenge skin, enables the spawner, restarts the game and raises the start
 * event. NotifyChallengeCompleted ends a custom challenge once; on success it saves the completion
 * and clears the field. After a delay it returns to the main menu and reopens the shop. Static
 * events let other components react to start, completion and end.
 */
using UnityEngine;
using UniSkin;
using UniActivation;
using GameFramework;
using GameFramework.SimpleGame;
using System;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/ChallengeManager")]
	public class ChallengeManager : MonoBehaviour
	{
		public static Action onChallengeStart;
		public static Action<bool> onChallengeCompleted;
		public static Action onChallengeCompletedEnd;
		public static Action onChallengeEnd;

		public ActivatorController_GameState gameState;
		public Spawner spawner;
		public SkinSelector noChallengeSelector;
		public SkinSelector CurrentChallengeSkinSelector;
		public float challengeCompletionDelay = 3;

		/// <summary>
		/// Set only by StartCustomChallenge; cleared on completion, confirmed game over and
		/// StartNoChallenge. The guards read it so a challenge ends only once.
		/// </summary>
		bool customChallengeInProgress = false;

		public string shopName = "Challenges";

		static ChallengeManager instance;
		public static ChallengeManager Instance
		{
			get
			{
				return instance;
			}
		}

		public bool CustomChallengeInProgress
		{
			get
			{
				return customChallengeInProgress;
			}
		}

		public void LeaveChallenges()
		{
			StartNoChallenge();
		}

		public void StartCustomChallenge( SkinSelector challengeSkinSelector )
		{
			customChallengeInProgress = true;
			StartChallenge( challengeSkinSelector );
		}

		public void NotifyChallengeCompleted( bool success )
		{
			if ( !customChallengeInProgress )
			{
				return;
			}

			// Cleared before anything else, so a second completion call or a later game-over
			// confirmation is ignored.
			customChallengeInProgress = false;

			if ( success )
			{
				// The completion key is the string of the current skin's "ChallengeName" item, so
				// that skin must be selected at this point.
				ChallengeCompletionSave.SetChallengeCompleted( SkinManager.Instance.GetSkinItem<SkinItem_StringBase>( "ChallengeName" ).GetString() );

				// Each list is walked from the end, which stays correct if Kill or
				// DestroyPoolInstance removes the entry from that list.
				for ( int i = BlockManager.Instance.Blocks.Count - 1; i >= 0; --i )
				{
					BlockManager.Instance.Blocks[ i ].Kill( null );
				}

				for ( int i = BarManager.Instance.Bars.Count - 1; i >= 0; --i )
				{
					BarManager.Instance.Bars[ i ].DestroyPoolInstance();
				}

				for ( int i = BallItemManager.Instance.BallItems.Count - 1; i >= 0; --i )
				{
					BallItemManager.Instance.BallItems[ i ].DestroyPoolInstance();
				}

				spawner.enabled = false;

				// Invoke looks the method up by name, so renaming ChallengeSuccessEnd or
				// ChallengeFailedEnd without updating these strings stops the return to the menu.
				Invoke( "ChallengeSuccessEnd", challengeCompletionDelay );
			}
			else
			{
				spawner.enabled = false;

				Invoke( "ChallengeFailedEnd", challengeCompletionDelay );
			}

			// Raised at once, before the delayed end, so result screens can show during the delay.
			if ( onChallengeCompleted != null )
			{
				onChallengeCompleted.Invoke( success );
			}
		}

		void Awake()
		{
			if ( instance == null )
			{
				instance = this;
			}
			else
			{
				Debug.LogWarning( "A singleton can only be instantiated once!" );
				Destroy( gameObject );
			}
		}

		void Start()
		{
			ContinueManager.onGameOverConfirmed += OnGameOverConfirmed;

			StartNoChallenge();
		}

		void OnDestroy()
		{
			if ( instance == this )
			{
				instance = null;
			}
			ContinueManager.onGameOverConfirmed -= OnGameOverConfirmed;
		}

		void OnGameOverConfirmed()
		{
			if ( !customChallengeInProgress )
			{
				return;
			}

			customChallengeInProgress = false;
			// Handles a game over confirmed while a custom challenge runs, returning to the menu
			// without the delay.
			ReturnToChallengeSelectionMenuAfterFail();
		}

		void ChallengeFailedEnd()
		{
			ContinueManager.Instance.NotifyGameOverConfirmed();
			ReturnToChallengeSelectionMenuAfterFail();
		}

		void ReturnToChallengeSelectionMenuAfterFail()
		{
			ReturnToChallengeSelectionMenu();
		}

		void ChallengeSuccessEnd()
		{
			ContinueManager.Instance.NotifyGameOverConfirmed();
			
			ReturnToChallengeSelectionMenu();
		}

		void ReturnToChallengeSelectionMenu()
		{
			StopCustomChallenge();

			// Restarts on the default skin first, then switches the state activator to the main
			// menu and reopens the challenge shop.
			gameState.activator.SelectedIndex = (int)GameState.MainMenu;
			GameFramework.Game.Instance.CallManualLoadGameEnd();

			ShopManager.Instance.OpenShop( shopName );
		}

		void OnChallengeStart()
		{
			if ( onChallengeStart != null )
			{
				onChallengeStart.Invoke();
			}
		}

		void OnChallengeEnd()
		{
			if ( onChallengeEnd != null )
			{
				onChallengeEnd.Invoke();
			}
		}

		void StartNoChallenge()
		{
			customChallengeInProgress = false;
			StartChallenge( noChallengeSelector );
		}

		void StopCustomChallenge()
		{
			EndChallenge();
			noChallengeSelector.SelectSkin();
			GameFramework.Game.Instance.Restart();
		}

		void StartChallenge( SkinSelector challengeSkinSelector )
		{
			// Recorded before the end event fires, so listeners already see the new selector.
			CurrentChallengeSkinSelector = challengeSkinSelector;

			EndChallenge();

			ShopManager.Instance.CloseShop( shopName );

			challengeSkinSelector.SelectSkin();

			spawner.enabled = true;

			GameFramework.Game.Instance.Restart();
			OnChallengeStart();
		}

		void EndChallenge()
		{
			OnChallengeEnd();
		}
	}
}
