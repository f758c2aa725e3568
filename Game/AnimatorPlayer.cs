/*
 * Plays a timed sequence of cross-fades on this object's Animator each time it is enabled, then
 * optionally destroys the object. Enabling checks the settings and starts a coroutine. Disabling
 * stops it, so enabling again restarts the sequence from the first animation.
 */
using System.Collections;
using UnityEngine;

public class AnimatorPlayer : MonoBehaviour
{
    Animator m_animator;
    int m_nameHash;
    Coroutine m_coroutine;

    public float animDelay = 0f;
    public float animFade = 0.2f;
    public string animName = string.Empty;
    /// <summary>
    /// These three are parallel arrays: entry i waits animDelays[i] seconds, then fades to
    /// animNames[i] over animFades[i], so their lengths must match.
    /// </summary>
    public float[] animDelays = new float[0];
    public float[] animFades = new float[0];
    public string[] animNames = new string[0];

    /// <summary>
    /// Zero or below keeps the object alive after the sequence.
    /// </summary>
    public float destroyDelay = -1f;

    void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

    void OnDisable()
    {
        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
            m_coroutine = null;
        }
    }
    void OnEnable()
    {
        startDelayPlay();
    }

    void startDelayPlay()
    {
        if (m_animator == null)
        {
            Debug.LogError(name + " AnimatorPlayer Can't Find Animator");
            return;
        }
        if (string.IsNullOrEmpty(animName))
        {
            Debug.LogError(name + " AnimatorPlayer animName null");
            return;
        }
        if (animDelays.Length != animFades.Length || animDelays.Length != animNames.Length)
        {
            Debug.LogError(name + " AnimatorPlayer animDelays != animFades != animNames");
            return;
        }
        // The hash joins the layer and state names, so "Idle" becomes "Base Layer.Idle".
        m_nameHash = Animator.StringToHash("Base Layer." + animName);
        m_coroutine = StartCoroutine(delayPlay());
    }

    IEnumerator delayPlay()
    {
        yield return new WaitForSeconds(animDelay);
        m_animator.CrossFade(m_nameHash, animFade, 0, 0f);
        int index = 0;
        while (animDelays.Length > index)
        {
            // Each delay counts from the previous cross-fade, not from the start.
            yield return new WaitForSeconds(animDelays[index]);
            int nameHash = Animator.StringToHash("Base Layer." + animNames[index]);
            m_animator.CrossFade(nameHash, animFades[index], 0, 0f);
            index++;
        }

        if (destroyDelay > 0f)
        {
            yield return new WaitForSeconds(destroyDelay);
            Destroy(gameObject);
        }
    }
}
