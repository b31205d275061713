/*
 * On Init, takes the TPGameVersion on the same object, points the static
 * TPGameVersion.__GetGameVersion delegate at the config's GetApplicationVersion, and logs that
 * component's GameVersion.
 */
using UnityEngine;
using TPLib;
using Kingdom.Application.Generic;

namespace Kingdom.Application
{
    [RequireComponent(typeof(TPGameVersion))]
    public class ApplicationVersionLinker : MonoBehaviour
    {
        [SerializeField]
        private ApplicationVersionConfig applicationVersionConfig;

        private TPGameVersion tpGameVersion;

        public void Init()
        {
            tpGameVersion = GetComponent<TPGameVersion>();

            // The delegate is static, so this assignment applies everywhere; both save serializers
            // invoke it to fill their VersionString.
            TPGameVersion.__GetGameVersion = applicationVersionConfig.GetApplicationVersion;

            TPSingleton<SceneLoader>.Instance.Log("Inited application with version: " + tpGameVersion.GameVersion);
        }
    }
}
