/*
 * Holds a downloaded AudioClip and tags the base FileType as AudioClip.
 */
using UnityEngine;

namespace Dranolio.Plugins.PanDownloadManager
{
    public class PanDownloadedAudioClip : PanDownloadedFile
    {
        private AudioClip _audioClip;

        public PanDownloadedAudioClip(AudioClip audioClip)
        {
            AudioClip = audioClip;
        }

        public AudioClip AudioClip
        {
            get => _audioClip;
            set
            {
                // The setter sets the tag, so it matches the payload even when reassigned.
                _audioClip = value;
                FileType = FileTypes.AudioClip;
            }
        }
    }
}
