// Stand-in for the FMOD Studio API (FMOD, FMOD.Studio): sound is a device here, so nothing is heard; handles keep the state the game sets and reads back.
using System.Collections.Generic;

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
    /// <summary>A playing (or stopped) occurrence of an event: its parameters, user data and playing flag.</summary>
    public struct EventInstance
    {
        internal sealed class State
        {
            internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
            internal global::System.IntPtr userData;
            internal bool playing;
            internal bool released;
        }

        internal State state;

        /// <summary>Valid until released and stopped.</summary>
        public bool isValid() => state != null && (state.playing || !state.released);

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            if (!isValid())
                return RESULT.ERR_INVALID_HANDLE;
            state.parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT setUserData(global::System.IntPtr userdata)
        {
            if (!isValid())
                return RESULT.ERR_INVALID_HANDLE;
            state.userData = userdata;
            return RESULT.OK;
        }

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

    /// <summary>The Studio system: keeps the global parameters, by value or by label.</summary>
    public struct System
    {
        internal static readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
        internal static readonly Dictionary<string, string> ParameterLabels = new Dictionary<string, string>();

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            Parameters[name] = value;
            ParameterLabels.Remove(name);
            return RESULT.OK;
        }

        public RESULT setParameterByNameWithLabel(string name, string label, bool ignoreseekspeed = false)
        {
            ParameterLabels[name] = label;
            return RESULT.OK;
        }
    }
}
