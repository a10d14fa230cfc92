/*
 * Animates one progress star. Showing it resets the star and its background to their starting
 * positions and to white. Hiding it plays a short fall-and-fade sequence before deactivating the
 * object. Starting positions and sprite references are captured in Awake, so Visible must not be
 * set before Awake has run.
 */
using UnityEngine;
using Holoville.HOTween;

public class StarEffect : MonoBehaviour
{
    public GameObject star;
    public GameObject backround;

    private Vector3 backroundInitPos;
    private Vector3 starInitPos;
    private tk2dSprite bgSprite;
    private tk2dSprite starSprite;
    
    private Sequence seq;

    /// <summary>
    /// Setting true kills any unfinished sequence and shows the star at once. Setting false acts
    /// only on an active object and is ignored while a sequence is still running, so a hide
    /// requested during the fall is dropped.
    /// </summary>
    public bool Visible
    {
        get
        { return gameObject.activeSelf; }
        set
        {
            if (value)
            {
                if (seq != null && seq.isComplete == false)
                {
                    seq.Kill();
                }
                ResetPosition();
                gameObject.SetActive(true);                
            }
            else if (gameObject.activeSelf)
            {
                if (seq == null || seq.isComplete)
                {
					Dismiss();
                }
            }
        }
    }
    
    void Awake()
    {
        this.backroundInitPos = backround.transform.localPosition;
        this.starInitPos = star.transform.localPosition;

        this.bgSprite = backround.GetComponent<tk2dSprite>();
        this.starSprite = star.GetComponent<tk2dSprite>();
    }

    private void ResetPosition()
    {
        backround.transform.localPosition = backroundInitPos;
        star.transform.localPosition = starInitPos;

        bgSprite.color = Color.white;
        starSprite.color = Color.white;
    }

    /// <summary>
    /// Plays a sound, restarts from the reset pose and keeps the object active while the sequence
    /// runs; the completion handler resets again and then deactivates it.
    /// </summary>
    private void Dismiss()
    {
		Sound.Play("fall-star");
        
        if (seq != null && seq.isComplete == false)
        {
            seq.Kill();
        }

        ResetPosition();
		gameObject.SetActive(true);
        
        // The star's move and fade both start at 0 and the background's start at 0.2, each lasting
        // 0.5 s, so everything drops 2 units and the whole sequence ends at 0.7 s.
        float bottomHeight = 2.0f;
        Vector3 backroundBottomPos = backroundInitPos + Vector3.down * bottomHeight;
        Vector3 starBottomPos = starInitPos + Vector3.down * bottomHeight;
        float time = 0.5f;

        seq = new Sequence(new SequenceParms().OnComplete(
            () => 
            {
                ResetPosition(); 
                gameObject.SetActive(false); 
            }));

        seq.Append(HOTween.To(star.transform, time,
            new TweenParms().Prop("localPosition", starBottomPos).Ease(EaseType.EaseInQuad)));
        seq.Insert(0f,HOTween.To(starSprite, time,
            new TweenParms().Prop("color", Color.clear).Ease(EaseType.EaseInQuad)));

        seq.Insert(0.2f,HOTween.To(backround.transform, time,
            new TweenParms().Prop("localPosition", backroundBottomPos).Ease(EaseType.EaseInQuad)));
        seq.Insert(0.2f,HOTween.To(bgSprite, time,
            new TweenParms().Prop("color", Color.clear).Ease(EaseType.EaseInQuad)));

        seq.Play();
    }
}
