// Stand-in for the SALSA lip-sync asset (CrazyMinnow.SALSA), not a rebuild: a character talks while
// its audio source plays, and each change of that is sent as Salsa_OnTalkStatusChanged to the
// receivers.
using System.Collections.Generic;
using UnityEngine;

namespace CrazyMinnow.SALSA
{
    /// <summary>
    /// Talking means audioSrc is playing; on each change, Update sends every receiver a SalsaStatus
    /// naming the clip.
    /// </summary>
    public class SalsaStatus
    {
        public object instance;
        public string talkerName;
        public bool isTalking;
        public string clipName;
    }

    public class RandomEyes2D : MonoBehaviour
    {
    }

    public class Salsa2D : MonoBehaviour
    {
        public AudioSource audioSrc;
        public AudioClip audioClip;
        public List<GameObject> receivers = new List<GameObject>();
        private bool wasTalking;

        public bool isTalking { get { return audioSrc != null && audioSrc.isPlaying; } }

        public void Play()
        {
            audioSrc.clip = audioClip;
            audioSrc.Play();
        }

        public void Pause()
        {
            audioSrc.Pause();
        }

        public void Stop()
        {
            audioSrc.Stop();
        }

        public void SetAudioClip(AudioClip clip)
        {
            audioClip = clip;
        }

        private void Update()
        {
            if (isTalking == wasTalking)
            {
                return;
            }
            wasTalking = isTalking;
            SalsaStatus status = new SalsaStatus { instance = this, talkerName = name, isTalking = wasTalking, clipName = audioSrc.clip.name };
            foreach (GameObject receiver in receivers)
            {
                receiver.SendMessage("Salsa_OnTalkStatusChanged", status);
            }
        }
    }
}
