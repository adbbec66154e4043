/*
 * Groups legacy Animation clips by base name and plays them with intros, outros and weighted
 * variants. At Start the serialized item list is split into `AnimationGrouping` entries keyed by
 * base name, where a final '_' suffix starting with In, Out or Variant picks the slot, and each
 * group then resolves its linked group. `PreLoadAnimation` registers every item's clip on the
 * Animation component under derived state names and builds the variant bags.
 * `PlayAnimation(string)` then chains the previous group's outro, the new group's intro, a
 * weighted main or variant, and an outro for clips that play once, all through the private
 * `PlayAnimation` that applies each item's wrap mode and speed.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationManager : MonoBehaviour
{
    /// <summary>
    /// One clip entry as edited in the inspector. `m_Name` decides which group and slot the item
    /// joins, and it is also the state name that the private `PlayAnimation` looks up. On a group's
    /// main item, `linkedAnimName` names another group whose variant choice follows this one.
    /// </summary>
    [System.Serializable]
    public class AnimationItem
    {
        public string m_Name;                   // animation name
        public AnimationClip m_Clip;
        public float m_BlendTime = 0.1f;      // the time it takes to fade from previous animation
        public float m_Speed = 1.0f;          // speed of animation
        public WrapMode m_Loop;              // should animation loop or not
        /// <summary>
        /// Relative share of the group's ten-slot bag built in `PreLoadAnimations`; it only has
        /// meaning against the other weights in the same group.
        /// </summary>
        public float m_variantWeighting = 1.0f;
        public string linkedAnimName;
    }

    /// <summary>
    /// Holds the intro, main, outro and variant items that share one base name, plus the pending
    /// variant index that a linked group can set.
    /// </summary>
    [System.Serializable]
    public class AnimationGrouping
    {
        public AnimationItem animIn;
        public AnimationItem anim;
        public AnimationItem animOut;

        /// <summary>
        /// Set to the main item when it arrives, or to the first intro or outro if no main item has
        /// arrived yet; `removeAnim` clears it when that item is removed.
        /// </summary>
        public AnimationItem activeAnim;

        /// <summary>
        /// Resolved from the main item's `linkedAnimName`. `GetRandomAnim` copies each chosen slot
        /// into the linked group's `nextAnimVariation`, so the linked group's next pick uses the
        /// same variant index.
        /// </summary>
        public AnimationGrouping linkedAnim;
        public List<AnimationItem> variations = new List<AnimationItem>();
        public List<float> variationWeighting = new List<float>();
        private ShuffleBag<int> weightShuffle;
        /// <summary>
        /// Bag slot to use on the next `GetRandomAnim` instead of drawing, or -1 for none; 0 means
        /// the main item and k means `variations[k-1]`.
        /// </summary>
        public int nextAnimVariation = -1;
        /// <summary>
        /// Leaves `linkedAnim` unchanged when there is no main item or no linked name;
        /// `FindAnimation` returns null for an unknown name, so an unmatched name leaves it null.
        /// </summary>
        public void LookupLinkedAnim(AnimationManager am)
        {
            if (anim != null && anim.linkedAnimName != null)
            {
                linkedAnim = am.FindAnimation(anim.linkedAnimName);
            }
        }
        /// <summary>
        /// `p` is the suffix after the last '_' (empty for a main item) and is matched by prefix,
        /// ignoring case. Variants end up with the main item's loop, speed and blend time whichever
        /// arrives first: a variant copies them from an existing main item, and a later main item
        /// overwrites them on all existing variants.
        /// </summary>
        public void AddAnim(AnimationItem anim, string p)
        {
            if (p.StartsWith("variant", System.StringComparison.OrdinalIgnoreCase))
            {
                if (this.anim != null)
                {
                    anim.m_Loop = this.anim.m_Loop;
                    anim.m_Speed = this.anim.m_Speed;
                    anim.m_BlendTime = this.anim.m_BlendTime;
                }

                variations.Add(anim);
                variationWeighting.Add(anim.m_variantWeighting);
            }
            else if (p.StartsWith("in", System.StringComparison.OrdinalIgnoreCase))
            {
                if (activeAnim == null)
                    activeAnim = anim;
                animIn = anim;
            }
            else if (p.StartsWith("out", System.StringComparison.OrdinalIgnoreCase))
            {
                if (activeAnim == null)
                    activeAnim = anim;
                animOut = anim;
            }
            else
            {
                this.anim = anim;
                activeAnim = anim;
                variationWeighting.Add(anim.m_variantWeighting);
                for (int i = 0; i < variations.Count; i++)
                {
                    variations[i].m_Loop = this.anim.m_Loop;
                    variations[i].m_Speed = this.anim.m_Speed;
                    variations[i].m_BlendTime = this.anim.m_BlendTime;
                }
            }
        }

        /// <summary>
        /// Clears every slot that holds the item and returns true once the group has no intro,
        /// main, outro or variant left, so the caller can drop the group. When the item is found in
        /// `variations`, the other slots are not checked.
        /// </summary>
        public bool removeAnim(AnimationItem animationItem)
        {

            if (!variations.Remove(animationItem))
            {
                if (animIn == animationItem)
                {
                    animIn = null;
                }
                if (anim == animationItem)
                {
                    anim = null;
                }
                if (animOut == animationItem)
                {
                    animOut = null;
                }
                if (activeAnim == animationItem)
                {
                    activeAnim = null;
                }
            }
            if (animIn == null && anim == null && animOut == null && variations.Count == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Registers the clip only when no state of that name exists yet and a clip is assigned, so
        /// repeated preloads add nothing. It also starts the new state, stopping all others.
        /// </summary>
        void PreLoadAnimation(Animation anim, AnimationItem item, string animName)
        {
            if ((anim[animName] == null) && item.m_Clip != null)
            {
                anim.AddClip(item.m_Clip, animName);
                anim[animName].wrapMode = item.m_Loop;
                anim.Play(animName, PlayMode.StopAll);
            }
        }

        /// <summary>
        /// State names come from the group key, not from each item's `m_Name`: for key Run they are
        /// Run_In, Run, Run_Out and Run_Variant1, Run_Variant2 and so on, numbered from 1 in list
        /// order.
        /// </summary>
        internal void PreLoadAnimations(Animation anim, string animName)
        {
            // pre cache the in
            if (animIn != null)
            {
                this.PreLoadAnimation(anim, animIn, animName + "_In");
            }

            //main animation
            if (this.anim != null)
            {
                this.PreLoadAnimation(anim, this.anim, animName);
            }

            //pre cache the out
            if (animOut != null)
            {
                this.PreLoadAnimation(anim, animOut, animName + "_Out");
            }

            for (int i = 0; i < variations.Count; i++)
            {
                PreLoadAnimation(anim, variations[i], string.Format("{0}_Variant{1}", animName, i + 1));
            }

            // Builds a ten-slot bag where 0 means the main animation and i+1 means variant i; a
            // group without a main animation gets no bag.
            if (variations.Count > 0 && this.anim != null)
            {
                float totalWeight = this.anim.m_variantWeighting;
                for (int j = 0; j < variations.Count; j++)
                {
                    totalWeight += variations[j].m_variantWeighting;
                }

                // Slot counts are floored, and leftover slots keep 0, which means the main item.
                // Example with a main item and two variants, all of weight 1: the total is 3, the
                // main item takes floor(3.33)=3 slots, variant 1 fills slots 3 to 5, variant 2
                // fills 6 to 8, and slot 9 stays 0, so the main item holds 4 of the 10 slots.
                int[] bag = new int[10];
                int baseStart = Mathf.FloorToInt((this.anim.m_variantWeighting / totalWeight) * 10);
                for (int i = 0; i < variations.Count; i++)
                {
                    int bagNumCount = Mathf.FloorToInt((variations[i].m_variantWeighting / totalWeight) * 10);
                    for (int j = baseStart; j < baseStart + bagNumCount; j++)
                    {
                        bag[j] = i + 1;
                    }

                    baseStart = baseStart + bagNumCount;
                }
                weightShuffle = new ShuffleBag<int>(bag);
            }
        }
        /// <summary>
        /// A pending `nextAnimVariation` is used, and cleared, before `weightShuffle` is asked for
        /// a slot, and the chosen slot is passed on to the linked group. Slot 0 gives the main
        /// item, k gives `variations[k-1]`, and a slot past the end of the list gives null. Without
        /// a bag, the main item is returned and any pending index is dropped.
        /// </summary>
        internal AnimationItem GetRandomAnim()
        {
            if (weightShuffle != null)
            {
                int rVal;
                if (nextAnimVariation != -1)
                {
                    rVal = nextAnimVariation;
                    nextAnimVariation = -1;
                }
                else
                {
                    rVal = weightShuffle.Next();
                }
                if (linkedAnim != null)
                {
                    linkedAnim.nextAnimVariation = rVal;
                }
                if (rVal == 0)
                {
                    return anim;
                }

                rVal--;

                if (rVal < variations.Count)
                {
                    return variations[rVal];
                }
                return null;

            }
            nextAnimVariation = -1;
            return anim;
        }
        /// <summary>
        /// Suffixes starting with in or out, ignoring case, pick the intro or outro; anything else,
        /// a variant suffix included, gives the main item.
        /// </summary>
        internal AnimationItem GetAnimFromSuffix(string v)
        {
            if (v.StartsWith("in", System.StringComparison.OrdinalIgnoreCase))
            {
                return animIn;
            }
            if (v.StartsWith("out", System.StringComparison.OrdinalIgnoreCase))
            {
                return animOut;
            }
            return anim;
        }
        /// <summary>
        /// Checks by item name and reads `anim` without a null check, so the group must have a main
        /// item. The intro and outro count only when `checkInAndOut` is true, and variants are only
        /// checked when the main item is not playing.
        /// </summary>
        public bool IsAnimPlaying(Animation animObject, bool checkInAndOut = false)
        {

            if (checkInAndOut)
            {
                if (animIn != null && animObject.IsPlaying(animIn.m_Name))
                {
                    return true;
                }
                if (animOut != null && animObject.IsPlaying(animOut.m_Name))
                {
                    return true;
                }
            }
            if (animObject.IsPlaying(anim.m_Name))
            {
                return true;
            }
            else
            {
                for (int testVariants = 0; testVariants < variations.Count; testVariants++)
                {
                    if (animObject.IsPlaying(variations[testVariants].m_Name))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Logs the name of each playing item of this group, following the same checks and order as
        /// `IsAnimPlaying`.
        /// </summary>
        internal void DebugIsAnimPlaying(Animation animObject, bool checkInAndOut = false)
        {
            if (checkInAndOut)
            {
                if (animIn != null && animObject.IsPlaying(animIn.m_Name))
                {
                    Debug.Log(animIn.m_Name);
                }
                if (animOut != null && animObject.IsPlaying(animOut.m_Name))
                {
                    Debug.Log(animOut.m_Name);
                }
            }
            if (animObject.IsPlaying(anim.m_Name))
            {
                Debug.Log(anim.m_Name);
            }
            else
            {
                for (int testVariants = 0; testVariants < variations.Count; testVariants++)
                {
                    if (animObject.IsPlaying(variations[testVariants].m_Name))
                    {
                        Debug.Log(variations[testVariants].m_Name);
                    }
                }
            }
        }

        /// <summary>
        /// Changes only the stored speeds; the private `PlayAnimation` copies `m_Speed` onto the
        /// state the next time an item is started.
        /// </summary>
        public void SetAnimGroupSpeed(float animSpeed)
        {
            if (animIn != null)
                animIn.m_Speed = animSpeed;
            if (anim != null)
                anim.m_Speed = animSpeed;
            if (animOut != null)
                animOut.m_Speed = animSpeed;

            for (int i = 0; i < variations.Count; i++)
            {
                variations[i].m_Speed = animSpeed;
            }
        }
    }

    public enum ePLayType
    {
        Play,           // play using .Play
        CrossFade,      // play using .CrossFade and item's blend time
        Queue,           // play using .PlayQueued with mode Queue
        CrossFadeQueue, // play using .CrossFadeQueue
    }


    /// <summary>
    /// Read once by `LoadAnimsIntoDictionary` and then set to null, so any later load keeps the
    /// existing dictionary and only re-resolves links.
    /// </summary>
    [SerializeField]
    public List<AnimationItem> m_AnimationList;
    /// <summary>
    /// Full name last passed to `PlayAnimation(string)`; its outro is looked up from it, and it is
    /// cleared when its group stops playing or by `Stop`.
    /// </summary>
    private string m_CurrentAnimation = string.Empty;
    public Animation m_Animation;

    /// <summary>
    /// One group per base name, built in Start or earlier by `PreLoadAnimation`; every lookup in
    /// this class expects it to exist.
    /// </summary>
    private Dictionary<string, AnimationGrouping> m_AnimationDictionary;
    // public access to the current animation
    public string CurrentAnimation
    {
        get { return m_CurrentAnimation; }
    }

    private void Start()
    {
        LoadAnimsIntoDictionary();
    }

    /// <summary>
    /// Splits each name at its last '_': Run_Out joins group Run as its outro, while Run_Fast stays
    /// a group of its own with the whole name as key, since Fast does not start with in, out or
    /// variant. Items are added in list order, so a later main item with the same key replaces the
    /// earlier one.
    /// </summary>
    private void LoadAnimsIntoDictionary()
    {
        if (m_AnimationList != null && m_AnimationList.Count > 0)
        {
            m_AnimationDictionary = new Dictionary<string, AnimationGrouping>();

            for (int i = 0; i < m_AnimationList.Count; i++)
            {
                AnimationItem anim = m_AnimationList[i];
                int lastIndex = anim.m_Name.LastIndexOf('_');

                string firstPart = lastIndex >= 0 ? anim.m_Name.Substring(0, lastIndex) : anim.m_Name;
                string lastPart = lastIndex >= 0 ? anim.m_Name.Substring(lastIndex + 1, anim.m_Name.Length - lastIndex - 1) : string.Empty;


                if (!lastPart.StartsWith("in", System.StringComparison.OrdinalIgnoreCase)
                    && !lastPart.StartsWith("out", System.StringComparison.OrdinalIgnoreCase)
                    && !lastPart.StartsWith("variant", System.StringComparison.OrdinalIgnoreCase))
                {
                    firstPart = anim.m_Name;
                    lastPart = string.Empty;
                }
                if (!m_AnimationDictionary.ContainsKey(firstPart))
                {
                    m_AnimationDictionary.Add(firstPart, new AnimationGrouping());
                }

                m_AnimationDictionary[firstPart].AddAnim(anim, lastPart);

            }
        }

        // Links are resolved after all groups exist so forward references work; this also runs
        // with an empty list, where the dictionary is created empty.
        if (m_AnimationDictionary == null)
            m_AnimationDictionary = new Dictionary<string, AnimationGrouping>();
        var enumerator = m_AnimationDictionary.GetEnumerator();
        while (enumerator.MoveNext())
        {
            enumerator.Current.Value.LookupLinkedAnim(this);

        }
        m_AnimationList = null;
    }

    /// <summary>
    /// Does nothing without an Animation component, a group for the base name, or a state named
    /// `lAnimName`, so the clips must be preloaded before this is called.
    /// </summary>
    public void PlayAnimation(string lAnimName, bool lPlayInstant = false, bool lPlayIntro = true)
    {
        if (m_Animation != null)
        {
            string[] animNDSuffix = GetAnimationNameAndSuffix(lAnimName);

            if (!m_AnimationDictionary.ContainsKey(animNDSuffix[0]))
            {
                return;
            }

            AnimationGrouping currentGrouping = m_AnimationDictionary[animNDSuffix[0]];
            AnimationGrouping checkForVariationsGrouping = null;

            // A pending variant index survives only when the previous group links to this one. If
            // the previous group has stopped playing, it is forgotten here so no outro is played
            // for it.
            if (m_AnimationDictionary.ContainsKey(m_CurrentAnimation))
            {
                checkForVariationsGrouping = m_AnimationDictionary[m_CurrentAnimation];
                if (currentGrouping != null && checkForVariationsGrouping != null && currentGrouping.nextAnimVariation != -1 && checkForVariationsGrouping.linkedAnim != currentGrouping)
                {
                    currentGrouping.nextAnimVariation = -1;
                }
                if (!m_AnimationDictionary[m_CurrentAnimation].IsAnimPlaying(m_Animation, false))
                {
                    m_CurrentAnimation = string.Empty;
                    checkForVariationsGrouping = null;
                }
            }

            string loadAnimName = string.Empty;
            if (m_Animation[lAnimName] != null)
            {
                // Asking for the animation that is already playing stops it first, so it restarts.
                if (currentGrouping.IsAnimPlaying(m_Animation) == true && m_CurrentAnimation == lAnimName)
                {
                    m_Animation.Stop(lAnimName);
                }

                bool animPlayed = false;
                // The previous animation's outro is looked up by its full name plus _Out.
                loadAnimName = m_CurrentAnimation + "_Out";

                // Path with an outro: crossfade into the outro, then queue the intro and the
                // chosen main or variant behind it, or crossfade-queue the main directly when
                // there is no intro.
                if (!lPlayInstant && m_Animation[loadAnimName] != null)
                {
                    PlayAnimation(ePLayType.CrossFade, loadAnimName, checkForVariationsGrouping.animOut);
                    m_CurrentAnimation = lAnimName;
                    loadAnimName = lAnimName + "_In";
                    if (lPlayIntro && m_Animation[loadAnimName] != null)
                    {
                        PlayAnimation(ePLayType.Queue, loadAnimName, currentGrouping.animIn);
                        animPlayed = PlayAnimation(ePLayType.Queue, lAnimName, currentGrouping.GetRandomAnim());
                    }
                    else
                        animPlayed = PlayAnimation(ePLayType.CrossFadeQueue, lAnimName, currentGrouping.GetRandomAnim());
                }
                else
                {
                    // Path for instant play or when there is no outro: start the intro immediately
                    // or by crossfade and crossfade-queue the main behind it, or start the main
                    // directly.
                    m_CurrentAnimation = lAnimName;
                    loadAnimName = lAnimName + "_In";
                    if (lPlayIntro && m_Animation[loadAnimName] != null)
                    {
                        PlayAnimation((lPlayInstant) ? ePLayType.Play : ePLayType.CrossFade, loadAnimName, currentGrouping.animIn);
                        animPlayed = PlayAnimation(ePLayType.CrossFadeQueue, lAnimName, currentGrouping.GetRandomAnim());
                    }
                    else
                        animPlayed = PlayAnimation((lPlayInstant) ? ePLayType.Play : ePLayType.CrossFade, lAnimName, currentGrouping.GetRandomAnim());
                }

                // Once the main or variant has been started, a state that plays once is followed
                // by this group's outro, queued behind it.
                if (animPlayed && m_Animation[lAnimName].wrapMode == WrapMode.Once)
                {
                    loadAnimName = lAnimName + "_Out";
                    if (m_Animation[loadAnimName] != null)
                        PlayAnimation(ePLayType.Queue, loadAnimName, currentGrouping.animOut);
                }

            }
        }
    }

    /// <summary>
    /// Returns 0 when no state with that name is registered.
    /// </summary>
    public float GetAnimationLength(string lAnimName)
    {
        if (m_Animation[lAnimName] != null)
        {
            return m_Animation[lAnimName].clip.length;
        }
        return 0.0f;
    }

    public void PlayAnimationInstant(string lAnimName, bool lPlayIntro = true)
    {
        PlayAnimation(lAnimName, true, lPlayIntro);
    }

    /// <summary>
    /// Uses the same split as `LoadAnimsIntoDictionary`, but the suffix is null rather than empty
    /// when there is none: Run_In gives [Run, In], while Run_Fast gives [Run_Fast, null].
    /// </summary>
    public static string[] GetAnimationNameAndSuffix(string fullName)
    {
        int lastIndex = fullName.LastIndexOf('_');

        string firstPart = lastIndex >= 0 ? fullName.Substring(0, lastIndex) : fullName;
        string lastPart = lastIndex >= 0 ? fullName.Substring(lastIndex + 1, fullName.Length - lastIndex - 1) : string.Empty;


        if (!lastPart.StartsWith("in", System.StringComparison.OrdinalIgnoreCase)
            && !lastPart.StartsWith("out", System.StringComparison.OrdinalIgnoreCase)
            && !lastPart.StartsWith("variant", System.StringComparison.OrdinalIgnoreCase))
        {
            firstPart = fullName;
            lastPart = null;
        }

        return new string[] { firstPart, lastPart };
    }

    /// <summary>
    /// The suffix only selects the group; the group's main item is what plays, and nothing happens
    /// for an unknown group or a group without a main item.
    /// </summary>
    public void PlayAnimation(ePLayType lType, string lName)
    {
        string[] animNDSuffix = GetAnimationNameAndSuffix(lName);

        AnimationGrouping lItem = FindAnimation(animNDSuffix[0]);

        if (lItem != null)
        {

            AnimationItem correctAnim = lItem.anim;
            if (correctAnim != null)
                PlayAnimation(lType, lName, correctAnim);
        }
    }



    // play animation based on ePLayType
    private bool PlayAnimation(ePLayType lType, string lName, AnimationItem animItem)
    {
        // play animation only if animation is found
        if (animItem != null)
        {
            // animation exists?
            // then set it up
            if (m_Animation[animItem.m_Name] == null)
                return false;
            // The state is found by the item's own name, and its wrap mode and speed are reapplied
            // on every start; this is how `SetAnimGroupSpeed` and the copied variant settings take
            // effect.
            m_Animation[animItem.m_Name].wrapMode = animItem.m_Loop;
            m_Animation[animItem.m_Name].speed = animItem.m_Speed;

            // if the animation is not playing, play it normally
            if (m_Animation.isPlaying == false)
                lType = ePLayType.Play;

            switch (lType)
            {
                // play the animation
                case ePLayType.Play:
                    m_Animation.Play(animItem.m_Name);
                    break;

                // play the animation using crossfade
                case ePLayType.CrossFade:
                    m_Animation.CrossFade(animItem.m_Name, animItem.m_BlendTime);
                    break;

                // queue the animation up
                case ePLayType.Queue:
                    m_Animation.PlayQueued(animItem.m_Name);
                    break;

                // queue the animation up using crossfade
                case ePLayType.CrossFadeQueue:
                    m_Animation.CrossFadeQueued(animItem.m_Name, animItem.m_BlendTime);
                    break;

            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Can run before Start: it builds the dictionary itself, and the later Start call finds
    /// `m_AnimationList` null and keeps that dictionary. Without an Animation component only the
    /// dictionary is built.
    /// </summary>
    public void PreLoadAnimation()
    {
        if (m_AnimationDictionary == null)
        {
            LoadAnimsIntoDictionary();
        }

        if (m_Animation != null)
        {
            var enumerator = m_AnimationDictionary.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string lAnimName = enumerator.Current.Key;
                AnimationGrouping anim = enumerator.Current.Value;
                anim.PreLoadAnimations(m_Animation, lAnimName);
            }
        }


    }

    public AnimationGrouping FindAnimation(string lAnimName)
    {
        if (m_AnimationDictionary.ContainsKey(lAnimName) == true)
            return m_AnimationDictionary[lAnimName];

        return null;
    }

    /// <summary>
    /// Resets the component's default wrap mode, stops every state and forgets the current
    /// animation, so the next `PlayAnimation` plays no outro.
    /// </summary>
    public void Stop()
    {
        this.m_Animation.wrapMode = WrapMode.Default;
        this.m_Animation.Stop();
        this.m_CurrentAnimation = string.Empty;
    }

    public bool IsPlayingAnyAnim()
    {
        return this.m_Animation.isPlaying;
    }

    public bool IsPlaying(string lName)
    {
        return this.m_Animation.IsPlaying(lName);
    }

    public AnimationState GetAnimationState(string lName)
    {
        return this.m_Animation[lName];
    }


    /// <summary>
    /// Takes a base group name, not a full clip name, and also counts the group's intro and outro.
    /// </summary>
    public bool IsPlayingTypeOf(string lName)
    {
        if (m_AnimationDictionary.ContainsKey(lName))
        {
            return m_AnimationDictionary[lName].IsAnimPlaying(m_Animation, true);
        }
        return false;
    }

    public void DebugPlaying()
    {
        var enumerator = m_AnimationDictionary.GetEnumerator();
        while (enumerator.MoveNext())
        {
            enumerator.Current.Value.DebugIsAnimPlaying(m_Animation, true);
        }
    }

    public bool AnimationExists(string lAnimName)
    {
        if (FindAnimation(lAnimName) != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the clip of the group's main item, so the group must have one.
    /// </summary>
    public AnimationClip FindAnimationClip(string lAnimName)
    {
        AnimationGrouping item = FindAnimation(lAnimName);
        if (item != null)
            return item.anim.m_Clip;
        return null;
    }

    public void ClearQueue()
    {
    }
}
