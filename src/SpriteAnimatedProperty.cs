/*
 * Drives one double-valued dependency-property animation on either an Image or a Shape and reports
 * its end through a stored callback. A caller builds it with the parameterized constructor, can
 * set an end action with SetEnding, and then calls Begin with a target. On completion,
 * AnimationCompleted removes the animation through End and then invokes the end action. Active is
 * ACTIVE only between a finite Begin and its end, so owners can count the finite animations still
 * running.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media.Effects;

//Add reference to core .NET assembly: WindowsBase.dll
//Add reference to .NET assembly: PresentationCore.dll, PresentationFramework.dll 
//Add using directives

namespace WpfGameLib {
public class SpriteAnimatedProperty
    {
    public enum AnimStates { ACTIVE, INACTIVE, INFINITE };
    private Image mCanvasImage;
    private Shape mShape;
    private DependencyProperty mDp;
    private DoubleAnimation mAnimation;
    private object mSeqEndArg;
    private Action<object> mSeqEndAction;
    public AnimStates Active;

    /// <summary>
    /// Leaves mAnimation null, so Begin needs an instance built by the other constructor.
    /// </summary>
    public SpriteAnimatedProperty()
	    {
        mCanvasImage = null;
        mShape = null;
        mDp = null;
        mAnimation = null;
        mSeqEndArg = null;
        mSeqEndAction = null;
        Active = AnimStates.INACTIVE;
        }

	public SpriteAnimatedProperty(double aFrom, double aTo,
		Duration aDur, bool aAutoReverse, int aCount,
		DependencyProperty aDp, FillBehavior aFill = FillBehavior.Stop)
	    {
        mCanvasImage = null;
        mShape = null;
        mDp = aDp;
        mSeqEndArg = null;
        mSeqEndAction = null;
		mAnimation = new DoubleAnimation
			{
			From = aFrom, To = aTo, Duration = aDur,
			AutoReverse = aAutoReverse, FillBehavior = aFill
			};
        mAnimation.Completed += AnimationCompleted;
        // A negative count means repeat forever and gives the state INFINITE. For example, aCount
        // 3 plays three iterations, and each runs From to To and back again when aAutoReverse is
        // set.
        if (aCount < 0)
            {
            Active = AnimStates.INFINITE;
            mAnimation.RepeatBehavior = RepeatBehavior.Forever;
            }
        else
            {
            Active = AnimStates.INACTIVE;
            mAnimation.RepeatBehavior = new RepeatBehavior(aCount);
            }
	    }

    public void SetEnding(Action<object> aSeqEndAction, object aEndArg)
        {
        mSeqEndAction = aSeqEndAction;
        mSeqEndArg = aEndArg;
        }

    public void Begin(Image aCanvasImage)
        {
        if (aCanvasImage == null) return;
        mShape = null;
        mCanvasImage = aCanvasImage;
        // Forever animations stay INFINITE, so owners counting ACTIVE entries never wait on one
        // that does not complete.
        if (mAnimation.RepeatBehavior != RepeatBehavior.Forever)
            Active = AnimStates.ACTIVE;
        mCanvasImage.BeginAnimation(mDp, mAnimation);
        }

    public void Begin(Shape aShape)
        {
        mShape = aShape;
        mCanvasImage = null;
        if (mAnimation.RepeatBehavior != RepeatBehavior.Forever)
            Active = AnimStates.ACTIVE;
        mShape.BeginAnimation(mDp, mAnimation);
        }

    private void AnimationCompleted(object sender, EventArgs e)
        {
        // A hold-end animation keeps its end value: it becomes the base value before End.
        if (mAnimation.FillBehavior == FillBehavior.HoldEnd)
            {
            if (mCanvasImage != null) mCanvasImage.SetValue(mDp, mCanvasImage.GetValue(mDp));
            if (mShape != null) mShape.SetValue(mDp, mShape.GetValue(mDp));
            }
        // End runs before the end action, so this instance already reads INACTIVE when an owner
        // counts active animations inside the callback.
        End();
        if (mSeqEndAction!=null)
            mSeqEndAction(mSeqEndArg);
        }

    public void End()
        {
        // INFINITE is kept unchanged, while passing null to BeginAnimation removes the animation
        // so the property falls back to its base value.
        if (Active == AnimStates.ACTIVE) Active = AnimStates.INACTIVE;
        if (mCanvasImage != null)
            mCanvasImage.BeginAnimation(mDp, null);
        if (mShape != null)
            mShape.BeginAnimation(mDp, null);
        }
    }
}
