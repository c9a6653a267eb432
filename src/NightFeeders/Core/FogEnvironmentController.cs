/*
 * Keeps a configured weather environment forced while the fog lasts. OnFogStart records the
 * player's zone and forces the environment. Update, driven each fixed tick by FogController,
 * checks the zone every two seconds and forces the environment again only when the zone has
 * changed. OnFogEnd clears the force and resets the stored zone.
 */
using UnityEngine;

namespace NightFeeders.Core
{
    public static class FogEnvironmentController
    {
        private static Vector2i _lastPlayerZone = Vector2i.zero;
        private static float _zoneCheckTimer = 0f;
        private static readonly float ZoneCheckInterval = 2.0f;

        public static void Update()
        {
            if (!FogController.IsFogActive) return;
            if (!NightFeeders.Registration.Config.FogEnvironmentEnabled.Value) return;
            if (Player.m_localPlayer == null) return;
            if (EnvMan.instance == null) return;

            // Update is called from a FixedUpdate postfix, where Time.deltaTime reports the fixed
            // step, so the interval counts simulated time.
            _zoneCheckTimer += UnityEngine.Time.deltaTime;
            if (_zoneCheckTimer >= ZoneCheckInterval)
            {
                _zoneCheckTimer = 0f;
                CheckAndReapplyEnvironment();
            }
        }

        private static void CheckAndReapplyEnvironment()
        {
            if (Player.m_localPlayer == null) return;

            Vector3 playerPos = Player.m_localPlayer.transform.position;
            Vector2i currentZone = GetZone(playerPos);

            if (currentZone != _lastPlayerZone)
            {
                _lastPlayerZone = currentZone;
                ReapplyEnvironment();
            }
        }

        private static void ReapplyEnvironment()
        {
            if (EnvMan.instance == null) return;

            string envName = NightFeeders.Registration.Config.FogEnvironmentName.Value.Trim();
            // A blank name leaves the current environment alone.
            if (!string.IsNullOrEmpty(envName))
            {
                EnvMan.instance.SetForceEnvironment(envName);
            }
        }

        public static void OnFogStart()
        {
            if (!NightFeeders.Registration.Config.FogEnvironmentEnabled.Value) return;
            if (Player.m_localPlayer == null) return;

            Vector3 playerPos = Player.m_localPlayer.transform.position;
            _lastPlayerZone = GetZone(playerPos);

            ReapplyEnvironment();
        }

        public static void OnFogEnd()
        {
            if (!NightFeeders.Registration.Config.FogEnvironmentEnabled.Value) return;

            if (EnvMan.instance != null)
            {
                EnvMan.instance.SetForceEnvironment("");
            }

            // Resets to the origin zone. The next OnFogStart overwrites it before any comparison.
            _lastPlayerZone = Vector2i.zero;
        }

        private static Vector2i GetZone(Vector3 worldPos)
        {
            int zoneSize = 64;
            // Floors each axis into 64-unit cells. For example, x 130 and z -10 give zone (2, -1),
            // since -10/64 floors to -1.
            int zoneX = Mathf.FloorToInt(worldPos.x / zoneSize);
            int zoneZ = Mathf.FloorToInt(worldPos.z / zoneSize);
            return new Vector2i(zoneX, zoneZ);
        }
    }
}
