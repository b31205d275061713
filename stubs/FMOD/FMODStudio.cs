// Stand-in for the FMOD Studio API (FMOD, FMOD.Studio): sound is a device here, so nothing is heard; handles keep the state the game reads back (playing, volume).

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE,
    }
}

namespace FMOD.Studio
{
    /// <summary>A playing (or stopped) occurrence of an event.</summary>
    public struct EventInstance
    {
        internal sealed class State
        {
            internal bool playing;
            internal bool released;
        }

        internal State state;

        /// <summary>Valid until released and stopped.</summary>
        public bool isValid() => state != null && (state.playing || !state.released);

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false) => isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;

        public RESULT setUserData(global::System.IntPtr userdata) => isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;

        /// <summary>Marks the instance for destruction once it has stopped.</summary>
        public RESULT release()
        {
            if (!isValid())
                return RESULT.ERR_INVALID_HANDLE;
            state.released = true;
            return RESULT.OK;
        }

        internal bool IsPlaying => isValid() && state.playing;

        internal void Start() => state.playing = true;

        internal void Stop() => state.playing = false;
    }

    /// <summary>A volume control shared by every handle on the same path.</summary>
    public struct VCA
    {
        internal sealed class State
        {
            internal float volume = 1f;
        }

        internal State state;

        public RESULT setVolume(float volume)
        {
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            state.volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = state?.volume ?? 0f;
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    /// <summary>The Studio system: its global parameters only change what would be heard.</summary>
    public struct System
    {
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false) => RESULT.OK;

        public RESULT setParameterByNameWithLabel(string name, string label, bool ignoreseekspeed = false) => RESULT.OK;
    }
}
