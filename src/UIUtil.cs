/*
 * Gathers static helpers for NGUI interfaces. They pick, play, finish and disable tweens, renumber
 * widget and panel depths down a hierarchy, set layers recursively, and move a clipped scroll
 * panel at once, either to center a child or by one page. The depth helpers recurse over
 * transforms, and each widget they reach takes the next depth after its nearest widget ancestor.
 * Two nested classes ease a displayed score toward a target over a fixed duration; their owner
 * must call Update once per frame and IncrementScore to add to the target.
 */
using System;
using UnityEngine;
using System.Linq;

public static class UIUtil
{
	/// <summary>
	/// Gets a tween with the highest possible delay+duration
	/// </summary>
	/// <returns>The max time tween.</returns>
	/// <param name="lTweens">L tweens.</param>
	public static UITweener GetMaxTimeTween( UITweener[] lTweens )
	{
		UITweener tween = null;
		float time = 0;
		
		UITweener uiTweener = null;
		float timeMax = 0;
		
		if ( lTweens != null 
		    && lTweens.Length > 0 )
		{
			// The result is null for a null or empty array, and also when no tween has the Once
			// style.
			for ( int i = 0; i < lTweens.Length; ++i )
			{
				tween = lTweens[i];
				
				// Only check forward tweens
				if ( tween.style == UITweener.Style.Once )
				{
					time = tween.delay + tween.duration;
					
					// The comparison is strict, so a tie keeps the earlier tween, and a Once tween
					// whose delay plus duration is 0 is never picked.
					if ( time > timeMax )
					{
						uiTweener = tween;
						timeMax = time;
					}
				}
			}
		}
		
		return uiTweener;
	}
	
	/// <summary>
	/// Gets a tween with the highest possible delay+duration
	/// </summary>
	/// <returns>The max time tween.</returns>
	/// <param name="lGameObject">The object whose tweens are checked.</param>
	public static UITweener GetMaxTimeTween( this GameObject lGameObject )
	{
		// Passing true includes tweens on inactive children.
		return GetMaxTimeTween(lGameObject.GetComponentsInChildren<UITweener>(true));
	}

	/// <summary>
	/// Disables all tweens.
	/// </summary>
	/// <param name="obj">Object.</param>
	public static void DisableAllTweens( GameObject obj )
	{
		// With no includeInactive argument, only tweens on active objects are found.
		UITweener[] tweens = obj.GetComponentsInChildren<UITweener>();
		foreach(UITweener tween in tweens)
		{
			tween.enabled = false;
		}
	}

	/// <summary>
	/// Looks only at components on this object, not its children, and only at tweens of exactly
	/// type t. A same-class tween in another group is stopped, while tweens of other kinds keep
	/// running.
	/// </summary>
	private static void DisableAllTweensNotInGroupOfType( GameObject obj, System.Type t, int group )
	{
		UITweener[] tweens = obj.GetComponents<UITweener>();
		foreach(UITweener tween in tweens)
		{
			if( tween.tweenGroup != group && t == tween.GetType() )
			{
				tween.enabled = false;
			}
		}
	}

	/// <summary>
	/// Each tween in the group restarts from its beginning. Same-type tweens of other groups on
	/// that tween's object are then stopped.
	/// </summary>
	public static void PlayTweenGroup( GameObject obj, int group )
	{
		UITweener[] tweens = obj.GetComponentsInChildren<UITweener>();
		foreach(UITweener tween in tweens)
		{
			if( tween.tweenGroup == group )
			{
				tween.ResetToBeginning();
				tween.PlayForward();
				DisableAllTweensNotInGroupOfType( tween.gameObject, tween.GetType(), group );
			}
		}
	}


	//only necessary if we didnt wrap everything in this parent to give it grip to surfcae below.  used for widget based hiearchies
	public static void SetDepthFromParent(UIWidget badgeWidget, int depthOffset = 0)
	{
		//take the first widget parent
		
		
		UIWidget[] lWidgetItems = badgeWidget.GetComponentsInParent<UIWidget>(true).Where(x => x != badgeWidget).ToArray();
		
		// GetComponentsInParent starts at the widget and walks upward, so after the widget itself
		// is excluded, index 0 is its nearest widget ancestor. A widget with no widget ancestor is
		// left unchanged. Otherwise its descendants are renumbered from its new depth.
		if (lWidgetItems.Length > 0) {
			badgeWidget.depth = lWidgetItems[0].depth + 1 +depthOffset;
			
			SetDepthFromParent(badgeWidget, badgeWidget.transform, 0);
		}
	}
	
	public static void SetDepthFromParent(UIWidget lastWidgetParent, Transform immediateParent, int depthOffset = 0)
	{
		// Each call numbers its own widget children from the parent's depth plus one, and the
		// recursion does not advance this counter. A child without a UIWidget passes the same
		// parent on, so its widgets also count from that depth. For example, a parent at 5 with
		// widget children A and B gives A 6 and B 7, and a widget child of A also gets 7.
		int depthIndex = lastWidgetParent.depth + 1 + depthOffset;
		
		for (int i = 0; i < immediateParent.childCount; i++) {
			Transform lChildTransform = immediateParent.GetChild(i);
			UIWidget lChild = lChildTransform.GetComponent<UIWidget>();
			if ((bool)lChild) {
				lChild.depth = depthIndex++;
				
				SetDepthFromParent(lChild, lChildTransform, 0);
			} else {
				SetDepthFromParent(lastWidgetParent, lChildTransform, 0);
			}
		}
	}

	/// <summary>
	/// Sets the depth of all widgets on a ui element
	/// </summary>
	/// <param name="root">The root of the hierarchy</param>
	/// <param name="depth">Depth.</param>
	public static void SetDepthRecursive(UIWidget root, int depth)
	{
		// The root is set first because SetDepthFromParent numbers the descendants from the root's
		// depth plus one.
		root.depth = depth;
		
		SetDepthFromParent (root, root.transform);
	}

	/// <summary>
	/// Walks the transform children directly, so inactive descendants are changed too.
	/// </summary>
	public static void SetLayerRecursive(this GameObject gameObject, int layer)
	{
		gameObject.layer = layer;

		for (int i = 0; i < gameObject.transform.childCount; ++i)
		{
			Transform child = gameObject.transform.GetChild(i);
			UIUtil.SetLayerRecursive(child.gameObject, layer);
		}
	}
	
	public static void PlayTweens( GameObject lGameObject, bool lIncludeChildren )
	{
		if ( lIncludeChildren )
		{
			// DontRequireReceiver keeps objects that lack these methods from raising errors. The
			// reset comes before PlayForward so each tween restarts from its first frame.
			lGameObject.BroadcastMessage("ResetToBeginning", SendMessageOptions.DontRequireReceiver);
			lGameObject.BroadcastMessage("PlayForward", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			lGameObject.SendMessage("ResetToBeginning", SendMessageOptions.DontRequireReceiver);
			lGameObject.SendMessage("PlayForward", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public static void PlayTweens( UITweener[] lTweens )
	{
		// Unlike FinishTweens, this method does not check for null, so every element must be
		// non-null.
		for ( int i=0; i<lTweens.Length; i++ )
		{
			lTweens[i].ResetToBeginning();
			lTweens[i].PlayForward();
		}
	}
	
	public static void FinishTweens( UITweener[] lTweens )
	{
		for ( int i=0; i<lTweens.Length; i++ )
		{
			if ( lTweens[i] != null 
			    && lTweens[i].style == UITweener.Style.Once )
			{
				// Sampling at factor 1 with the finished flag set puts the tween at its end state.
				// Tweens that are not Once are left as they are.
				lTweens[i].Sample(1.0f, true);
				lTweens[i].enabled = false;
			}
		}
	}
	
	public static void ResetDisableTweens( UITweener[] lTweens )
	{
		for ( int i=0; i<lTweens.Length; i++ )
		{
			lTweens[i].ResetToBeginning();
			lTweens[i].enabled = false;
		}
	}
	
	public static void CenterOnChildInstant( UIPanel lPanel, UIScrollView lScrollView, Transform lChild )
	{
		// Verify valid params
		if ( lPanel != null 
		    && lScrollView != null 
		    && lChild != null
		    && lPanel.clipping != UIDrawCall.Clipping.None )
		{
			// Calculate the offset to center this child
			Vector3 lOffset = -lPanel.cachedTransform.InverseTransformPoint(lChild.position);
			
			// InverseTransformPoint gives the child's position in panel space, and its negation is
			// the panel position that puts the child at the panel origin. On an axis the scroll
			// view cannot move, the current position is kept, so only the scrollable axis changes.
			if ( !lScrollView.canMoveHorizontally )
			{
				lOffset.x = lPanel.cachedTransform.localPosition.x;
			}
			
			if ( !lScrollView.canMoveVertically )
			{
				lOffset.y = lPanel.cachedTransform.localPosition.y;
			}
			
			// If there is a spring panel, disable it
			SpringPanel lSpringPanel = lPanel.cachedGameObject.GetComponent<SpringPanel>();
			
			// Disabled so a running spring does not pull the panel back toward its old target
			// after the jump.
			if ( lSpringPanel != null )
			{
				lSpringPanel.enabled = false;
			}
			
			// Finally center using your clip offset by changing localpos
			Vector3 lTargetPosition = lOffset;
			Vector3 lLocalPositionOffset = lTargetPosition - lPanel.cachedTransform.localPosition;
			
			Vector2 lClipOffset = lPanel.clipOffset;
			// The clip offset moves opposite to the transform by the same amount, so the visible
			// clip area stays fixed on screen while the content moves. For example, moving the
			// panel +30 on x lowers clipOffset.x by 30.
			lClipOffset.x -= lLocalPositionOffset.x;
			lClipOffset.y -= lLocalPositionOffset.y;
			lPanel.clipOffset = lClipOffset;
			
			lPanel.cachedTransform.localPosition = lTargetPosition;
			
			// Now restrict within bounds...just in case -- should fix it
			lScrollView.RestrictWithinBounds(true, lScrollView.canMoveHorizontally, lScrollView.canMoveVertically);
		}
	}

	/// <summary>
	/// GetComponentsInChildren also returns the panel itself, so its depth is offset too; inactive
	/// panels are skipped.
	/// </summary>
	internal static void SetDepthRecursiveOnPanels(UIPanel panel, int offset) {

		UIPanel[] lPanelChildren = panel.GetComponentsInChildren<UIPanel>();

		//offset all intrenal panels by desired amount
		for (int j = 0; j < lPanelChildren.Length; j++ )
		{
			UIPanel child = lPanelChildren[j];
			
			child.depth = child.depth+offset;
		}
	}
	
	/// <summary>
	/// The values are signs that PageUpDownScrollView multiplies by the page height.
	/// </summary>
	public enum EPageDirection
	{
		PageDown	= -1,
		PageUp		=  1
	}
	
	public static bool PageUpDownScrollView( EPageDirection direction, UIScrollView mScrollView )
	{
		Vector3[] localCorners = mScrollView.panel.localCorners;
		
		// Visible height of the clipped panel in its local space.
		float height = localCorners[2].y-localCorners[0].y;
		
		UIWidget[] widgets = mScrollView.transform.GetComponentsInChildren<UIWidget>();
		
		float min = float.MaxValue;
		float max = float.MinValue;
		
		// Finds the vertical extent of every active widget under the scroll view in panel space.
		// With no widgets, min and max stay at their starting extremes, localheight becomes
		// negative and the method returns false.
		for ( int i = 0, imax = widgets.Length; i < imax; ++i )
		{
			Bounds b = widgets[i].CalculateBounds( mScrollView.panel.cachedTransform );
			
			if ( b.max.y > max )
			{
				max = b.max.y;
			}
			if ( b.min.y < min )
			{
				min = b.min.y;
			}
		}
		
		float localheight = max - min;
		
		if ( localheight < height )
		{
			//not scrollable, early out
			return false;
		}
		
		if ( (min + max + mScrollView.panel.cachedTransform.localPosition.y) > 0)
		{
			//we are at the top of the scrollable zone, no more...
			return false;
		}
		
		// PageUp (1) moves the panel down one page height and PageDown (-1) moves it up, while the
		// clip offset moves by the opposite amount. For example, a page 400 high with PageUp
		// lowers localPosition.y by 400 and raises clipOffset.y by 400.
		Vector3 delta = new Vector3(0f, height * (int)direction, 0f);
		mScrollView.panel.cachedTransform.localPosition -= delta;
		Vector4 lNewClip = mScrollView.panel.clipOffset;
		lNewClip.x += delta.x;
		lNewClip.y += delta.y;
		mScrollView.panel.clipOffset = lNewClip;
			
		return true;
	}
	
	/// <summary>
	/// Eases a displayed score over _timerDuration seconds of Time.deltaTime. It runs from the
	/// value shown at the last IncrementScore to the target built up by the increments. Subclasses
	/// supply the interpolation and the rule for adding to the target.
	/// </summary>
	public abstract class TimedScoreUpdate<T>
	{
		protected T _currentScore	= default(T);
		protected T _startScore		= default(T);
		protected T	_scoreTarget	= default(T);

		protected float _timeRemain		= 0f;
		protected float _timerDuration	= 0f;
		
		public bool IsComplete
		{
			// Also true before any increment, because the timer starts at 0.
			get{ return _timeRemain <= 0f; }
		}
		
		/// <summary>
		/// Only the scores are cleared; the timer keeps running if it was active.
		/// </summary>
		public void Reset()
		{
			_currentScore	= default(T);
			_startScore		= default(T);
			_scoreTarget	= default(T);
		}
		
		/// <summary>
		/// Only the current score is set here, and start and target stay at default(T). Call
		/// SetCurrentScore before IncrementScore so the target builds on the current score:
		/// constructed at 50, an increment of 10 otherwise animates from 50 to 10.
		/// </summary>
		public TimedScoreUpdate( float duration, T currentScore )
		{
			_currentScore	= currentScore;
			_timerDuration	= duration;
		}
		
		/// <summary>
		/// Jumps straight to the value with no animation by making start, target and current equal.
		/// </summary>
		public void SetCurrentScore( T current )
		{
			_currentScore	= current;
			_scoreTarget	= current;
			_startScore		= current;
		}
		
		public T GetCurrentValue()
		{
			return _currentScore;
		}
		
		abstract protected T Lerp( T start, T target, float time );
		
		public abstract void IncrementScore( T lSubScore );
		
		public void Update()
		{
			if ( _timeRemain > 0f )
			{
				_timeRemain -= Time.deltaTime;
				
				// Fraction of the duration that has passed; for example, a duration of 2 with 0.5
				// s left gives 0.75. On the last frame it can pass 1, and the branch below then
				// snaps to the target.
				_currentScore = Lerp( _startScore, _scoreTarget, (_timerDuration-_timeRemain)/_timerDuration );
			
				// check if we finished the timer
				if ( _timeRemain <= 0f )
				{
					_currentScore = _scoreTarget;
					
					// reset the timer
					_timeRemain = 0f;
				}
			}
		}
	}
	
	public class TimedFloatScoreUpdate : TimedScoreUpdate<float>
	{
		public TimedFloatScoreUpdate( float duration, float currentScore ) : base(duration,currentScore){}
		
		protected override float Lerp( float start, float target, float time )
		{
			return Mathf.Lerp( start, target, time );
		}
		
		public override void IncrementScore( float lSubScore )
		{
			// Restarts the full duration from the value now shown, so an increment during an
			// animation carries on smoothly toward the summed target. For example, at 5 on the way
			// from 0 to 10, adding 10 animates from 5 to 20.
			_timeRemain = _timerDuration;
			_scoreTarget += lSubScore;
			_startScore = _currentScore;
		}
	}
	
	public class TimedIntScoreUpdate : TimedScoreUpdate<int>
	{
		public TimedIntScoreUpdate( float duration, int currentScore ) : base(duration,currentScore){}
		
		protected override int Lerp( int start, int target, float time )
		{
			// The cast truncates toward zero, so while rising the shown value can lag below the
			// interpolated value until Update sets the exact target.
			return (int)Mathf.Lerp( start, target, time );
		}
		public override void IncrementScore( int lSubScore )
		{
			_timeRemain = _timerDuration;
			_scoreTarget += lSubScore;
			_startScore = _currentScore;
		}
	}
}
