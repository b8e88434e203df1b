/*
 * Runs the step between choosing a vehicle and playing. Start subscribes to the reception's join
 * answer and sends a game request for SelectedVehicle. The answer supplies the host and level, and
 * the game connects with them. A failed connection, whether from Init or reported later, loads
 * SelectCharacter. On success the object survives loading the level, and a coroutine waits until
 * both the level and Rules exist, then enters the world and destroys the object.
 */
using System.Collections;
using Core;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Reseption;
using UnityEngine;

namespace MMO.Client.Unity.Net
{
    /// <summary>
    /// The "Lobby" scene's script: asks the reception for a game with the selected vehicle, connects
    /// to the game server it names, loads the level and enters the world once both are up.
    /// </summary>
    public class Lobby : MonoBehaviour
    {
        /// <summary>
        /// Static, so a value set on an earlier screen is still there when this scene starts.
        /// </summary>
        public static int SelectedVehicle;

        string m_strLevel;

        void Start()
        {
            RcClient.Instance.Rc.OnRequestJoinGame += OnRequestJoinGame;
            GameRequest.SendRequest(RcClient.Instance.Rc, SelectedVehicle);
        }

        void OnDestroy()
        {
            RcClient.Instance.Rc.OnRequestJoinGame -= OnRequestJoinGame;
            Game.Instance.OnConnectingResult -= OnConnectingResult;
        }

        void OnRequestJoinGame(string strHost, string strLevel)
        {
            m_strLevel = strLevel;
            GameSettings settings = new GameSettings();
            settings.ServerAddress = strHost;
            settings.WorldName = strLevel;
            // Subscribed before Init, so a result reported from inside Init also reaches the
            // handler.
            Game.Instance.OnConnectingResult += OnConnectingResult;
            if (!Game.Instance.Init(settings))
            {
                // A failed Init goes through the same handler, which unsubscribes and returns to
                // SelectCharacter.
                OnConnectingResult(false);
            }
        }

        void OnConnectingResult(bool bConnected)
        {
            Game.Instance.OnConnectingResult -= OnConnectingResult;
            if (!bConnected)
            {
                Application.LoadLevel("SelectCharacter");
                return;
            }
            // The object must outlive the level load, or the EnterWorld coroutine would stop with
            // it.
            DontDestroyOnLoad(gameObject);
            Application.LoadLevel(m_strLevel);
            StartCoroutine(EnterWorld());
        }

        IEnumerator EnterWorld()
        {
            // Application.LoadLevel completes on a later frame, and Rules may appear after that,
            // so the coroutine polls once per frame until both are ready.
            while (Application.loadedLevelName != m_strLevel || Game.Instance.Rules == null)
            {
                yield return null;
            }
            Game.Instance.OnLoadingWorldComplite();
            Destroy(gameObject);
        }
    }
}
