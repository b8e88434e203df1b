/*
 * Drives the login screen through three paths: the native game service (device id in the editor),
 * a saved or typed password, or registration. Each path stores the login, password and
 * m_eLoginFrom, shows the connecting panel and connects RcClient. When RcClient reports CONNECTED,
 * RcClient_OnChangeConnectState sends the login request with those stored values. Login_Response
 * then saves the credentials for password and registration logins and loads character selection,
 * waiting up to three seconds for billing to initialize. A static error code survives scene
 * reloads, so Start can show why the previous attempt ended.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MMO.Client.Unity;
using MMO.Client.Unity.Reseption;
using MMO.Client.Unity.Operations;
using MMO.Common;
using MMO.Common.Utils;

namespace UI
{
    public class StartScreen : MonoBehaviour
    {
        public InputField m_login;
        public InputField m_password;
        public Transform m_startState;
        public Transform m_connectingState;
        public Transform m_loginFauled;
        public Transform m_optionsDlgPref;
        public Transform m_input;
        
        /// <summary>
        /// Error banners shown by Start from s_error and hidden whenever SetConnectingState(true)
        /// runs. The m_login2* panels below are the progress panels picked by ChangeState.
        /// </summary>
        public Transform m_errorGc;
        public Transform m_errorPg;
        public Transform m_login2Pg;
        public Transform m_login2Gc;
        public Transform m_login2Reseption;
        public Transform m_invalidLogin;

        public Transform m_enterForm;
        public Transform m_registrationForm;
        public InputField m_regLogin;
        public InputField m_regPassword;
        public InputField m_regPasswordCopy;
        public Transform m_errorEmail;
        public Transform m_errorPassword;

        public Transform m_message;
        public Text m_messageText;

        /// <summary>
        /// Sent with the login request. Registration reuses the login as email, and the native path
        /// uses the play manager's current account.
        /// </summary>
        private string m_email = null;
        /// <summary>
        /// Selects the path, which sets the extra flag in the request (true for every path except
        /// Passw) and decides whether credentials are saved on success.
        /// </summary>
        private MMO.Common.Operations.Login.ELoginFrom m_eLoginFrom = MMO.Common.Operations.Login.ELoginFrom.GC;
        private string m_strLogin = null;
        private string m_strPassword = null;
        /// <summary>
        /// Set when login succeeds before billing is ready, so OnBilingInited knows to continue to
        /// character selection.
        /// </summary>
        private bool m_bWaitBiling = false;

        Utils.InAppBilling m_inapp = null;

        /// <summary>
        /// Static so the value survives the scene reload in UM_OnPlayerDisconnected. Start reads it
        /// to pick which error banner to show.
        /// </summary>
        private static EError s_error = EError.None;

        public void OnPressLoginFromNative()
        {
            // Runs as a coroutine so the waits below do not block the button callback.
            StartCoroutine(OnUMConnect());
        }

        IEnumerator OnUMConnect()
        {
            yield return null;

            SetConnectingState(true);
            if (Application.installMode != ApplicationInstallMode.Editor)
            {
                m_eLoginFrom = MMO.Common.Operations.Login.ELoginFrom.GC;
                ChangeState(ELoginState.TO_GP);
                // If the service is not yet connected, login continues only when it raises
                // OnPlayerConnected. The waits just pace this coroutine.
                if (SA_Singleton<UM_GameServiceManager>.Instance.IsConnected == false)
                {
                    yield return new WaitForSeconds(0.3f);
                    SA_Singleton<UM_GameServiceManager>.Instance.Connect();

                    yield return new WaitForSeconds(1);
                }
                else
                    UM_OnPlayerConnected();
            }
            else
            {
                // The editor has no game service, so the device id is used as both login and
                // password.
                m_strLogin = SystemInfo.deviceUniqueIdentifier.ToString();
                m_strPassword = SystemInfo.deviceUniqueIdentifier.ToString();

                ConnectToServerFromNative();
            }
        }

        /// <summary>
        /// These four handlers each leave exactly one of the password input, the entry form and the
        /// registration form visible.
        /// </summary>
        public void OnPressShowLoginFromPassword()
        {
            m_input.gameObject.SetActive(true);
            m_enterForm.gameObject.SetActive(false);
            m_registrationForm.gameObject.SetActive(false);
        }

        public void OnPressCloseLoginFromPassword()
        {
            m_input.gameObject.SetActive(false);
            m_enterForm.gameObject.SetActive(true);
            m_registrationForm.gameObject.SetActive(false);
        }

        public void OnPressOpenRegistration()
        {
            m_input.gameObject.SetActive(false);
            m_enterForm.gameObject.SetActive(false);
            m_registrationForm.gameObject.SetActive(true);
        }

        public void OnPressCloseRegistration()
        {
            m_input.gameObject.SetActive(true);
            m_enterForm.gameObject.SetActive(false);
            m_registrationForm.gameObject.SetActive(false);
        }

        public void OnPressCloseMessage()
        {
            m_message.gameObject.SetActive(false);
        }

        public void OnOpenFB()
        {
            Application.OpenURL("https://www.facebook.com/examplegame/");
        }

        public void OnOpenVK()
        {
            Application.OpenURL("https://vk.com/examplegame");
        }

        public void OnOpenTW()
        {
            Application.OpenURL("https://twitter.com/example_game");
        }

        public void OnOpenEveryPlay()
        {
        }
        
        enum ELoginState
        {
            TO_GC,
            TO_GP,
            TO_RC,
            SUCCESS,
        }

        /// <summary>
        /// Hides every progress panel and the password form, then shows the one for state. SUCCESS
        /// leaves all of them hidden.
        /// </summary>
        private void ChangeState(ELoginState state)
        {
            m_login2Gc.gameObject.SetActive(false);
            m_login2Pg.gameObject.SetActive(false);
            m_login2Reseption.gameObject.SetActive(false);
            m_input.gameObject.SetActive(false);
            switch (state)
            {
                case ELoginState.TO_GC: m_login2Gc.gameObject.SetActive(true); break;
                case ELoginState.TO_GP: m_login2Pg.gameObject.SetActive(true); break;
                case ELoginState.TO_RC: m_login2Reseption.gameObject.SetActive(true); break;
                case ELoginState.SUCCESS: break;
            }
        }

        /// <summary>
        /// Comparing with the saved value keeps an already hashed password from being hashed again.
        /// An untouched field is sent as stored, while a typed "qwerty" becomes
        /// String.Hash("qwerty").
        /// </summary>
        public void OnPressLoginFromPassword()
        {
            m_eLoginFrom = MMO.Common.Operations.Login.ELoginFrom.Passw;
            m_strLogin = m_login.text;
            // The field holds the saved hash until the player types a password.
            m_strPassword = m_password.text == PlayerPrefs.GetString("password_v3") ? m_password.text : String.Hash(m_password.text);
            ChangeState(ELoginState.TO_RC);
            // When RcClient is already connected, no state-change event will fire, so the handler
            // is called directly. The registration and native paths do the same.
            if (RcClient.Instance.ConnectState != ERcConnectState.CONNECTED)
                RcClient.Instance.Connect();
            else
                RcClient_OnChangeConnectState(ERcConnectState.CONNECTED);
        }

        /// <summary>
        /// A login or password shorter than four characters, such as "abc", returns silently with
        /// no banner. Only a mismatched confirmation shows m_errorPassword.
        /// </summary>
        public void OnPressTryRegistration()
        {
            if (m_regLogin.text.Length < 4)
                return;

            if (m_regPassword.text.Length < 4)
                return;

            if (m_regPassword.text != m_regPasswordCopy.text)
            {
                m_errorPassword.gameObject.SetActive(true);
                return;
            }
            else
                m_errorPassword.gameObject.SetActive(false);

            m_eLoginFrom = MMO.Common.Operations.Login.ELoginFrom.Registration;
            m_strLogin = m_regLogin.text;
            m_strPassword = String.Hash(m_regPassword.text);
            m_email = m_strLogin;

            ChangeState(ELoginState.TO_RC);
            if (RcClient.Instance.ConnectState != ERcConnectState.CONNECTED)
                RcClient.Instance.Connect();
            else
                RcClient_OnChangeConnectState(ERcConnectState.CONNECTED);
        }

        public void OnPressUpdate()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
        }

        /// <summary>
        /// Reloads the scene to reset the UI only while the game service is not connected, then
        /// drops the RcClient connection.
        /// </summary>
        public void OnPressCancelLogin()
        {
            if(SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
                Application.LoadLevel(Application.loadedLevelName);

            RcClient.Instance.Disconnect();
        }

        public void ShowOptionsDlg()
        {
            Transform trans = Transform.Instantiate(m_optionsDlgPref) as Transform;
            trans.SetParent(transform, false);
        }

        /// <summary>
        /// Swaps the start panel for the connecting panel. Entering the connecting state also
        /// clears the disconnect banners from an earlier attempt.
        /// </summary>
        private void SetConnectingState(bool bConnecting)
        {
            if (bConnecting)
            {
                m_errorGc.gameObject.SetActive(false);
                m_errorPg.gameObject.SetActive(false);
            }

            m_startState.gameObject.SetActive(!bConnecting);
            m_connectingState.gameObject.SetActive(bConnecting);
        }

        void Start()
        {
            Application.targetFrameRate = 25;

            UnityEngine.CrashLog.CrashReporting.Init(
                "YOUR_CRASHLOG_PROJECT_ID",
                Application.version,
                SystemInfo.deviceUniqueIdentifier.ToString());

            m_inapp = Utils.InAppBilling.Instance;
            // Subscribes only while billing is uninitialized. Otherwise Login_Response sees Inited
            // and continues at once.
            if (m_inapp.Inited == false)
            {
                m_inapp.Init();
                m_inapp.OnInitComplite += OnBilingInited;
            }

            if (s_error == EError.GC_DISCONNECT)
                m_errorGc.gameObject.SetActive(true);
            else if (s_error == EError.PG_DISCONNECT)
                m_errorPg.gameObject.SetActive(true);

            // The password field is prefilled with the stored hash that Login_Response writes
            // under the same key.
            m_login.text = PlayerPrefs.GetString("login_v2", string.Empty);
            m_password.text = PlayerPrefs.GetString("password_v3", string.Empty);

            m_loginFauled.gameObject.SetActive(false);
            RcClient.Instance.OnChangeConnectState += RcClient_OnChangeConnectState;

            m_invalidLogin.gameObject.SetActive(false);
            m_errorEmail.gameObject.SetActive(false);

            UM_GameServiceManager.OnPlayerConnected += UM_OnPlayerConnected;
            UM_GameServiceManager.OnPlayerDisconnected += UM_OnPlayerDisconnected;

            // Both checks run alongside any login attempt.
            StartCoroutine(CheckVersion());
            StartCoroutine(CheckMessage());

            Core.GameSettings.ApplySound();
            Core.GameSettings.ApplyRenderQuality();

            UM_AdManager.Init();
            UM_AdManager.LoadInterstitialAd();
        }


        IEnumerator CheckVersion()
        {
            WWW www = new WWW("http://203.0.113.10/rest/10/version");
            while (!www.isDone)
                yield return www;
            // Shows the update panel only when the request succeeded and the returned text differs
            // from PROTOCOL_ID. A network error leaves it hidden. This is the same panel
            // Login_Response shows for VERSION_BAD.
            if (string.IsNullOrEmpty(www.error) && MMO.Common.Operations.Login.PROTOCOL_ID != www.text)
                m_loginFauled.gameObject.SetActive(true);
            www.Dispose();
        }

        IEnumerator CheckMessage()
        {
            WWW www = new WWW("http://203.0.113.10/rest/10/message");
            while (!www.isDone)
                yield return www;

            // A body of zero or one character is treated as no message.
            if(www.text.Length > 1)
            {
                m_message.gameObject.SetActive(true);
                m_messageText.text = www.text;
            }
            www.Dispose();
        }

        /// <summary>
        /// The service player id serves as both login and password.
        /// </summary>
        private void UM_OnPlayerConnected()
        {
            Debug.Log("UM-Player Connected");
            m_strLogin = SA_Singleton<UM_GameServiceManager>.Instance.Player.PlayerId;
            m_strPassword = SA_Singleton<UM_GameServiceManager>.Instance.Player.PlayerId;

            ConnectToServerFromNative();
        }

        /// <summary>
        /// Shared by the device and editor paths. The email comes from the play manager's current
        /// account.
        /// </summary>
        private void ConnectToServerFromNative()
        {
            ChangeState(ELoginState.TO_RC);
            m_email = SA_Singleton<GooglePlayManager>.Instance.currentAccount;

            if (RcClient.Instance.ConnectState != ERcConnectState.CONNECTED)
                RcClient.Instance.Connect();
            else
                RcClient_OnChangeConnectState(ERcConnectState.CONNECTED);
        }
        
        private void UM_OnPlayerDisconnected()
        {
            Debug.Log("UM-Player Disconnected");
            // Stored statically, so the reloaded screen's Start shows m_errorPg.
            s_error = EError.PG_DISCONNECT;
            Application.LoadLevel(Application.loadedLevelName);
        }

        /// <summary>
        /// The UM_GameServiceManager events are static, so without removal they would keep calling
        /// into this destroyed screen after a reload.
        /// </summary>
        void OnDestroy()
        {
            UM_GameServiceManager.OnPlayerConnected -= UM_OnPlayerConnected;
            UM_GameServiceManager.OnPlayerDisconnected -= UM_OnPlayerDisconnected;
            m_inapp.OnInitComplite -= OnBilingInited;

            RcClient.Instance.OnChangeConnectState -= RcClient_OnChangeConnectState;
        }

        void RcClient_OnChangeConnectState(ERcConnectState state)
        {
            switch(state)
            {
                case ERcConnectState.CONNECTED:
                    SetConnectingState(true);

                    // The device description is joined with "|", for example "ModelX|4096|OS 1.0".
                    // The flag argument is true for every path except password login.
                    Login.SendRequest(
                        RcClient.Instance.Rc, 
                        m_strLogin, 
                        m_strPassword,
                        m_email, 
                        SystemInfo.deviceUniqueIdentifier,
                        SystemInfo.deviceModel + "|" + SystemInfo.systemMemorySize + "|" + SystemInfo.operatingSystem,
                        m_eLoginFrom, 
                        m_eLoginFrom != MMO.Common.Operations.Login.ELoginFrom.Passw, 
                        new System.Action<IOperationHandler, EOpRet>(this.Login_Response));
                    break;

                case ERcConnectState.DISCONNECTED:
                    SetConnectingState(false);
                    break;

                case ERcConnectState.CONNECTING:
                    SetConnectingState(true);
                    break;
            }            
        }

        /// <summary>
        /// bInited is ignored. The scene changes only if a successful login is already waiting.
        /// </summary>
        void OnBilingInited(bool bInited)
        {
            if(m_bWaitBiling)
            {
                Application.LoadLevel("SelectCharacter");
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Fallback so a slow billing init cannot hold the player on this screen for more than
        /// three seconds.
        /// </summary>
        IEnumerator WaitingBilingDelay()
        {
            yield return new WaitForSeconds(3.0f);
            Application.LoadLevel("SelectCharacter");
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Success needs both the operation SUCCESS and the login type SUCCESS. Native logins are
        /// not saved, so service ids never land in the password prefs.
        /// </summary>
        private void Login_Response(IOperationHandler handler, MMO.Common.EOpRet retCode)
        {
            MMO.Client.Unity.Operations.Login.Handler h = handler as MMO.Client.Unity.Operations.Login.Handler;
            if (retCode == MMO.Common.EOpRet.SUCCESS && h.Response.m_eLoginType == MMO.Common.Operations.ELoginType.SUCCESS)
            {
                Debug.Log("Login SUCCESS");
                m_loginFauled.gameObject.SetActive(false);
                if(m_eLoginFrom == MMO.Common.Operations.Login.ELoginFrom.Passw || m_eLoginFrom == MMO.Common.Operations.Login.ELoginFrom.Registration)
                {
                    PlayerPrefs.SetString("login_v2", m_strLogin);
                    PlayerPrefs.SetString("password_v3", m_strPassword);
                    // Removes the older password key so only the current hashed one remains.
                    PlayerPrefs.DeleteKey("password_v2");
                    PlayerPrefs.Save();
                }

                if (m_inapp.Inited)
                {
                    Application.LoadLevel("SelectCharacter");
                    gameObject.SetActive(false);
                }
                else
                {
                    Debug.Log("Login SUCCESS - wait billing");
                    StartCoroutine(WaitingBilingDelay());
                    m_bWaitBiling = true;                    
                }
            }
            else
            {
                Debug.Log("Login FAULED, code:" + retCode.ToString());
                SetConnectingState(false);
                // Invalid credentials reopen the form the player came from with its error banner.
                // VERSION_BAD shows the update panel. Any other failure just returns to the start
                // panel.
                if(h.Response.m_eLoginType == MMO.Common.Operations.ELoginType.LOGIN_OR_PASSWORD_INVALID)
                {
                    if (m_eLoginFrom == MMO.Common.Operations.Login.ELoginFrom.Passw)
                    {
                        m_input.gameObject.SetActive(true);
                        m_invalidLogin.gameObject.SetActive(true);
                    }
                    else if (m_eLoginFrom == MMO.Common.Operations.Login.ELoginFrom.Registration)
                    {
                        m_registrationForm.gameObject.SetActive(true);
                        m_errorEmail.gameObject.SetActive(true);
                    }
                }
                else if (h.Response.m_eLoginType == MMO.Common.Operations.ELoginType.VERSION_BAD)
                {
                    m_loginFauled.gameObject.SetActive(true);
                }
            }
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                Application.Quit();

            // Tab toggles the password form.
            if(Input.GetKeyDown(KeyCode.Tab))
                m_input.gameObject.SetActive(!m_input.gameObject.activeInHierarchy);
        }
    }
}
