/*
 * Downloads a remote JSON group of game configs and picks one for this user, first by stored label
 * and otherwise by weighted random draw. It then saves the chosen label in PlayerPrefs. Init
 * stores the host MonoBehaviour and URL, subscribes the callback and starts a coroutine. That
 * coroutine runs loadConfig until a load succeeds, waiting five seconds after each failure, and
 * then hands the selected config to the callback. GetUserLabel is static and reads only
 * PlayerPrefs, so other classes can read the label without an instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RenteNor.Utils;


namespace RenteNor.Config
{
    public class ConfigManager<T> where T : IGameConfig
    {
        private static ConfigManager<T> instance;

        /// <summary>
        /// One instance per T, created on first access without locking.
        /// </summary>
        public static ConfigManager<T> Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ConfigManager<T>();
                }
                return instance;
            }
        }

        private T config = default;
        private GameConfigGroup<T> _configGroup;

        private string remoteURL;
        private bool configLoaded = false;
        private MonoBehaviour monoBehaviour;
        public event Action<T> OnConfigLoadedEvent;

        private ConfigManager()
        {

        }

        public void Init(MonoBehaviour monoBehaviour, string remoteURL, Action<T> onConfigLoaded)
        {
            this.monoBehaviour = monoBehaviour;
            this.remoteURL = remoteURL;

            // Each Init call adds one more subscriber and starts another load coroutine.
            OnConfigLoadedEvent += onConfigLoaded;
            monoBehaviour.StartCoroutine(StartLoad());
        }

        private IEnumerator StartLoad()
        {
            while (!configLoaded)
            {
                // Yielding the nested IEnumerator lets Unity run loadConfig to completion before
                // configLoaded is checked.
                yield return loadConfig();

                if (!configLoaded)
                {
                    yield return new WaitForSeconds(5.0f);
                }
                else
                {
                    break;
                }
            }

            // The event fires once, only after a successful load, and is skipped if the selected
            // config is null.
            if (OnConfigLoadedEvent != null && config != null)
            {
                OnConfigLoadedEvent(config);
            }
        }

        private IEnumerator loadConfig()
        {
            // remoteURL is a format string: {0} gets the app version and {1} the current local
            // time as a DateTime, so successive requests differ when the format uses {1}.
            string url = string.Format(remoteURL, Application.version, GameUtils.ConvertTimeMillis(GameUtils.CurrentTimeMillis()));
            using WWW www = new WWW(url);

            Debug.Log("config url:" + url);
            yield return www;

            //处理连接问题
            if (!string.IsNullOrEmpty(www.error))
            {
                // Leaving the flag false makes StartLoad wait and retry.
                configLoaded = false;
                yield break;
            }
            else
            {
                // Set before parsing; the catch below resets it if parsing or selection throws.
                configLoaded = true;
            }

            Debug.Log(www.text);

            // A body that does not parse is retried like a connection problem.
            try
            {
                _configGroup = JsonUtility.FromJson<GameConfigGroup<T>>(www.text);

                string userLabel = GetUserLabel();
                Debug.Log("UserLabel:" + userLabel);

                config = _configGroup.GetConfigByLabel(userLabel);

                // The label is read back from the chosen config, so a randomly drawn config's
                // label is persisted and matched directly on the next launch.
                userLabel = config.getUserLabel();

                PlayerPrefs.SetString("userLabel", userLabel);
                Debug.Log("UserLabel:" + userLabel);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                configLoaded = false;
                yield break;
            }

            yield return 0;
        }

        public static string GetUserLabel()
        {
            string ret = PlayerPrefs.GetString("userLabel");
            return ret;
        }

        public T GetConfig()
        {
            return config;
        }

    }

    [Serializable]
    public class GameConfigGroup<T> where T : IGameConfig
    {
        public T[] configs;

        /// <summary>
        /// An exact label match wins. Otherwise a draw in 0..99 walks the cumulative ratios. For
        /// example, with ratios 30 and 70, a draw of 45 passes the first config (sum 30) and
        /// returns the second (sum 100). If the ratios sum below 100, a high draw falls through to
        /// configs[0]. An empty array throws, which loadConfig catches as a failed load.
        /// </summary>
        public T GetConfigByLabel(string label)
        {
            for (int i = 0; i < configs.Length; ++i)
            {
                T conf = configs[i];

                if (conf.getUserLabel().Equals(label))
                {
                    return conf;
                }
            }

            // Random.Range with int arguments excludes the upper bound, so ratio is 0 to 99.
            int ratio = UnityEngine.Random.Range(0, 100);
            int sum = 0;

            for (int i = 0; i < configs.Length; ++i)
            {
                T conf = configs[i];

                sum += conf.getLabelRatio();

                if (ratio < sum)
                {
                    return conf;
                }
            }

            return configs[0];
        }
    }
}
