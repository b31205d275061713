// Stand-in for the FMOD for Unity integration (FMODUnity): emitters and the runtime manager of a silent sound device.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>Marks a string field as naming an FMOD parameter.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ParamRefAttribute : Attribute
    {
    }

    public static class RuntimeManager
    {
        private static readonly Dictionary<string, FMOD.Studio.VCA> vcas = new Dictionary<string, FMOD.Studio.VCA>();

        public static FMOD.Studio.System StudioSystem => default;

        /// <summary>The VCA at the path; every call with the same path returns the same volume control.</summary>
        public static FMOD.Studio.VCA GetVCA(string path)
        {
            if (!vcas.TryGetValue(path, out FMOD.Studio.VCA vca))
            {
                vca = new FMOD.Studio.VCA { state = new FMOD.Studio.VCA.State() };
                vcas.Add(path, vca);
            }
            return vca;
        }
    }

    /// <summary>A component that plays an event: Play starts a new instance, Stop stops and releases it.</summary>
    public class StudioEventEmitter : MonoBehaviour
    {
        private FMOD.Studio.EventInstance instance;

        public FMOD.Studio.EventInstance EventInstance => instance;

        public void Play()
        {
            if (instance.IsPlaying)
                instance.release();
            instance = new FMOD.Studio.EventInstance { state = new FMOD.Studio.EventInstance.State() };
            instance.Start();
        }

        public void Stop()
        {
            if (!instance.isValid())
                return;
            instance.Stop();
            instance.release();
        }

        public bool IsPlaying() => instance.IsPlaying;
    }
}
