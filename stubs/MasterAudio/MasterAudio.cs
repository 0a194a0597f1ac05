// Stand-in for MasterAudio (DarkTonic.MasterAudio): records the sound groups played and the volumes.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// PlaySound only records the group name; unlike MasterAudio, it plays no sound and ignores the
    /// volume, pitch and delay.
    /// </summary>
    public class MasterAudio : MonoBehaviour
    {
        public static readonly List<string> SoundsPlayed = new List<string>();
        public static float MasterVolumeLevel = 1;
        public static float PlaylistMasterVolume = 1;

        static MasterAudio()
        {
            Engine.Cleared += () =>
            {
                SoundsPlayed.Clear();
                MasterVolumeLevel = PlaylistMasterVolume = 1;
            };
        }

        public static void PlaySound(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0,
            string variationName = null, double? timeToSchedulePlay = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            SoundsPlayed.Add(sType);
        }
    }

    public class DynamicSoundGroupCreator : MonoBehaviour
    {
        public bool removeGroupsOnSceneChange = true;
    }
}
