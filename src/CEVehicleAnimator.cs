/*
 * Plays named clips on a legacy Animation component by integer ID and remembers the last ID
 * played. Each call indexes m_animationsName by ID and acts only when m_animationType is LEGACY;
 * with GENERIC, every play call does nothing. The try variants can skip playback when a clip is
 * already playing or when the ID matches the last one. One variant starts the new clip at the
 * mirror of the previous clip's progress.
 */
using UnityEngine;


public class CEVehicleAnimator : FlashReadyMonoBehaviour
{
    public enum AnimationType
    {
        GENERIC,
        LEGACY,
    };

    public AnimationType                    m_animationType = AnimationType.LEGACY;
    [SerializeField]    private Animation               m_animation;
    [SerializeField]    private Animator                m_animator;
    [SerializeField]    private string[]                m_animationsName;

    /// <summary>
    /// Starts at 0, so until something has played, TryPlayAnimation with ID 0 and no restart flag
    /// is skipped.
    /// </summary>
    public int                              m_lastAnimationPlayed;


    public override void InitializeComponent()
	{
	}

    private void OnDestroy()
    {
        m_animation = null;
        m_animator = null;

        m_animationsName = null;
        
    }

    // Play animation corresponding to ID
    public void PlayAnimation(int animID, AnimationPlayMode playMode = AnimationPlayMode.Stop)
    {
        if (m_animationType == AnimationType.LEGACY)
        {
            string animToPlay = m_animationsName[animID];
            // Speed is reset to 1 because PlayAnimationReversed leaves a clip set to speed -1.
            m_animation[animToPlay].speed = 1;
            m_animation.Play(animToPlay, playMode);
            m_lastAnimationPlayed = animID;
        }
    }

    // Try to play animation corresponding to ID, and stop it if being played for the given parameters
    public void TryPlayAnimation(int animID, bool tryRestartAnim = false, bool playOnlyIfNotPlaying = false, AnimationPlayMode playMode = AnimationPlayMode.Stop)
    {
        if (m_animationType == AnimationType.LEGACY)
        {
            bool playAnim = true;
            if (m_animation.isPlaying && playOnlyIfNotPlaying)
            {
                playAnim = false;
            }
            // Repeating the last ID is ignored unless tryRestartAnim is set, so calling this every
            // frame does not restart the clip.
            if (!tryRestartAnim && m_lastAnimationPlayed == animID)
            {
                playAnim = false;
            }
            if (playAnim)
            {
                m_animation[m_animationsName[animID]].speed = 1;
                m_animation.Play(m_animationsName[animID], playMode);
                m_lastAnimationPlayed = animID;
            }
        }
    }

	
	public void TryPlayAnimationWithLastAnimCompletion(int animID, bool tryRestartAnim = false, bool playOnlyIfNotPlaying = false, AnimationPlayMode playMode = AnimationPlayMode.Stop)
	{
        if (m_animationType == AnimationType.LEGACY)
        {
            bool playAnim = true;
            if (m_animation.isPlaying && playOnlyIfNotPlaying)
            {
                playAnim = false;
            }
            if (!tryRestartAnim && m_lastAnimationPlayed == animID)
            {
                playAnim = false;
            }
            if (playAnim)
            {
				// The new clip starts at the mirror of the last clip's progress: a last clip at
				// 0.3 gives a start of 0.7. With nothing playing, the offset is 1 and the start is
				// 0.
				float offSet = m_animation[m_animationsName[m_lastAnimationPlayed]].normalizedTime;
				if (!m_animation.isPlaying)
				{
					offSet = 1;
				}
                m_animation[m_animationsName[animID]].normalizedTime = 1 - offSet;
                m_animation[m_animationsName[animID]].speed = 1;
                m_animation.Play(m_animationsName[animID], playMode);
                m_lastAnimationPlayed = animID;
            }
        }
	}

    // Play animation in reverse order
    public void PlayAnimationReversed(int animID, AnimationPlayMode playMode = AnimationPlayMode.Stop)
    {
        if (m_animationType == AnimationType.LEGACY)
        {
            string animName = m_animationsName[animID];
            // Running at speed -1 from normalized time 1 plays the clip from its end back to its
            // start.
            m_animation[animName].speed = -1;
            m_animation[animName].normalizedTime = 1;
            m_animation.Play(animName, playMode);
            m_lastAnimationPlayed = animID;
        }
    }
}
