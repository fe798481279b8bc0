/*
 * Keeps static lists of loaded audio and video clips so they can all be released together. Each
 * addAsset call creates its list on first use, appends the clip and passes the clip's name to
 * AddressableHelper.Allocate. ReleaseAll walks each list, hands the name to
 * AddressableHelper.Release and the clip to Addressables.Release, then drops the list so the next
 * addAsset starts a new one. A clip added twice is kept twice and released twice.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Video;

using System.Collections.Generic;


public class AddressablesLists : MonoBehaviour
{
    static List<AudioClip> s_audioClips;
    static List<VideoClip> s_videoClips;


    public static void addAsset(AudioClip aClip)
    {
        if (s_audioClips == null)
        {
            s_audioClips = new List<AudioClip>();
        }

        s_audioClips.Add(aClip);

        AddressableHelper.Allocate(aClip.name);
    }


    public static void addAsset(VideoClip aClip)
    {
        if (s_videoClips == null)
        {
            s_videoClips = new List<VideoClip>();
        }

        s_videoClips.Add(aClip);

        AddressableHelper.Allocate(aClip.name);
    }



    public static void ReleaseAll()
    {
        // --- Sonidos
        if (s_audioClips != null)
        {
            Debug.Log("[ADDRESSABLE] release clips");

            for (int i = 0; i < s_audioClips.Count; ++i)
            {
                AddressableHelper.Release(s_audioClips[i].name);
                Addressables.Release<AudioClip>(s_audioClips[i]);
            }

            s_audioClips.Clear();
            // Setting the list to null, not only clearing it, makes a second ReleaseAll skip this
            // block.
            s_audioClips = null;
        }


        // --- Videos
        if (s_videoClips != null)
        {
            Debug.Log("[ADDRESSABLE] release videos");

            for (int i = 0; i < s_videoClips.Count; ++i)
            {
                AddressableHelper.Release(s_videoClips[i].name);
                Addressables.Release<VideoClip>(s_videoClips[i]);
            }

            s_videoClips.Clear();
            s_videoClips = null;
        }
        
    }
}
