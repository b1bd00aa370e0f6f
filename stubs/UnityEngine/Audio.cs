// Stand-in for the Unity engine's audio: nothing is heard. A clip holds its samples, and a playing
// source moves its position through them as the frames pass.
namespace UnityEngine
{
    public enum AudioVelocityUpdateMode { Fixed }

    public class AudioClip : Object
    {
        internal float[] data;
        public int samples { get { return data.Length; } }
        public int frequency { get; private set; }
        public float length { get { return samples / (float)frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, data = new float[lengthSamples], frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public AudioVelocityUpdateMode velocityUpdateMode;
        float position;
        public bool isPlaying { get; private set; }

        public int timeSamples
        {
            get { return (int)position; }
            set { position = Mathf.Clamp(value, 0, clip.samples); }
        }

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }

        public void Stop()
        {
            isPlaying = false;
            position = 0;
        }

        /// <summary>Copies the clip's samples from the current position on.</summary>
        public void GetOutputData(float[] samples, int channel)
        {
            for (int i = 0; i < samples.Length; i++)
                samples[i] = timeSamples + i < clip.samples ? clip.data[timeSamples + i] : 0f;
        }

        /// <summary>Moves a playing source on; it stops at the end of its clip.</summary>
        internal void Advance(float deltaTime)
        {
            if (!isPlaying || clip == null) return;
            position += deltaTime * clip.frequency;
            if (position >= clip.samples) Stop();
        }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }
}
