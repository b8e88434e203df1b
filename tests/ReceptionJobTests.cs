// Jobs 1-7 of shared/JOBS.md (start and reception), played through the start as a player does.
using System;
using System.IO;
using Core;
using MMO.Client.Unity.Reseption;
using UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ReceptionJobTests
{
    /// <summary>
    /// Looked up on every call, because reloading Start replaces the StartScreen object.
    /// </summary>
    static StartScreen Screen()
    {
        return Host.Find("StartScreen").GetComponent<StartScreen>();
    }

    /// <summary>Runs the commands and returns what the game logged meanwhile.</summary>
    static string Logged(params string[] commands)
    {
        TextWriter old = Console.Out;
        StringWriter log = new StringWriter();
        // Output is captured only while the commands run; finally restores the old writer even if
        // a command throws.
        Console.SetOut(log);
        try
        {
            foreach (string c in commands)
            {
                Play.Do(c);
            }
        }
        finally
        {
            Console.SetOut(old);
        }
        return log.ToString();
    }

    static void Login(string strLogin, string strPassword)
    {
        // Opens the password form, fills it and submits without waiting; callers wait for the
        // result they expect.
        Play.Do("click OnPressShowLoginFromPassword");
        Play.Do("type m_login " + strLogin);
        Play.Do("type m_password " + strPassword);
        Play.Do("click OnPressLoginFromPassword");
    }

    static void Registration(string strLogin, string strPassword, string strCopy)
    {
        // Assumes the registration form is already open.
        Play.Do("type m_regLogin " + strLogin);
        Play.Do("type m_regPassword " + strPassword);
        Play.Do("type m_regPasswordCopy " + strCopy);
        Play.Do("click OnPressTryRegistration");
    }

    [Fact]
    public void StartShowsSavedLoginSettingsVersionAndMessage()
    {
        Play.Begin();
        // configure runs before the server is created and the Start scene set up, so the
        // preferences set there are what the start screen reads.
        Play.Begin(o =>
        {
            o.Message = "Double gold today";
            PlayerPrefs.SetString("login_v2", "saved1");
            PlayerPrefs.SetInt(GameSettings.PlayerPrefs_Sound, 1);
            PlayerPrefs.SetInt(GameSettings.PlayerPrefs_RenderQuality, 2);
        });
        Assert.Equal("saved1", Screen().m_login.text);
        // The test expects a stored sound setting of 1 to pause the audio listener.
        Assert.True(AudioListener.pause);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.True(Play.Until(() => Play.Shown("m_message")));
        Assert.Equal("Double gold today", Screen().m_messageText.text);
        Play.Wait(0.5f);
        // With matching protocols, the update mark stays hidden.
        Assert.False(Play.Shown("m_loginFauled"));
        // The Start scene loaded twice leaves one AppEntry, the one that pumps the client.
        Assert.Single(Host.ActiveObjects(), go => go.name == "AppEntry");
        // Resets sound so later tests do not start with the listener paused.
        PlayerPrefs.SetInt(GameSettings.PlayerPrefs_Sound, 0);
    }

    [Fact]
    public void PasswordLoginAndWrongPassword()
    {
        Play.Begin(o => o.StartGold = 1234);
        string login = Play.Register();
        RcClient.Instance.Disconnect();
        Assert.True(Play.Until(() => Play.Shown("StartScreen")));
        // Only the wrong password fails; the screen stays on Start in its start state.
        Login(login, "wrong1");
        Assert.True(Play.Until(() => Play.Shown("m_invalidLogin")));
        Assert.True(Play.Shown("m_startState"));
        Assert.Equal("Start", Play.Scene);
        // Only the password is retyped; the login field keeps its value.
        Play.Do("type m_password secret1");
        Play.Do("click OnPressLoginFromPassword");
        Assert.True(Play.Until(() => Play.Scene == "SelectCharacter"));
        Rc rc = Rc.Instance;
        Assert.Equal(login, rc.UserName);
        Assert.Equal(1234, rc.Golds);
        Assert.Equal(0, rc.Xp);
        Assert.Equal(2, Assert.Single(rc.Items).vehicle_id.Value);
        Assert.Equal(login, PlayerPrefs.GetString("login_v2"));
        // The saved password is its hash, not the typed text.
        Assert.Equal(MMO.Common.Utils.String.Hash("secret1"), PlayerPrefs.GetString("password_v3"));
        // The saved login and password log in again from the start.
        RcClient.Instance.Disconnect();
        Assert.True(Play.Until(() => Play.Shown("StartScreen")));
        Play.Do("click OnPressShowLoginFromPassword");
        // The form is submitted without typing, so the fields come from the saved preferences.
        Play.Do("click OnPressLoginFromPassword");
        Assert.True(Play.Until(() => Play.Scene == "SelectCharacter"));
    }

    [Fact]
    public void RegistrationAndItsErrors()
    {
        Play.Begin();
        string login = Play.NewLogin();
        Play.Do("click OnPressOpenRegistration");
        Registration("abc", "secret1", "secret1");
        Registration(login, "abc", "abc");
        // None of these three submissions connects, as the DISCONNECTED check shows; the password
        // error stays shown after the last one.
        Registration(login, "secret1", "secret2");
        Play.Wait(0.3f);
        Assert.True(Play.Shown("m_errorPassword"));
        Assert.Equal(ERcConnectState.DISCONNECTED, RcClient.Instance.ConnectState);
        Registration(login, "secret1", "secret1");
        Assert.True(Play.Until(() => Play.Scene == "SelectCharacter"));
        Assert.Equal(login, Rc.Instance.UserName);

        RcClient.Instance.Disconnect();
        Assert.True(Play.Until(() => Play.Shown("StartScreen")));
        Play.Do("click OnPressOpenRegistration");
        // Registering a login that already exists shows m_errorEmail and keeps the form on Start.
        Registration(login, "secret1", "secret1");
        Assert.True(Play.Until(() => Play.Shown("m_errorEmail")));
        Assert.True(Play.Shown("m_registrationForm"));
        Assert.False(Play.Shown("m_errorPassword"));
        Assert.Equal("Start", Play.Scene);
    }

    [Fact]
    public void GameServiceLogin()
    {
        Play.Begin(o => o.StartGold = 321);
        Play.Do("click OnPressLoginFromNative");
        Assert.True(Play.Until(() => Play.Scene == "SelectCharacter"));
        // A native login takes the game service player's id as the user name.
        Assert.Equal(UM_GameServiceManager.Instance.Player.PlayerId, Rc.Instance.UserName);
        Assert.Equal(321, Rc.Instance.Golds);
    }

    [Fact]
    public void VersionMismatchShowsTheUpdateMark()
    {
        // A protocol id that differs from the client's makes the start screen show the update
        // mark.
        Play.Begin(o => o.ProtocolId = "0.0-old");
        Assert.True(Play.Until(() => Play.Shown("m_loginFauled")));
        // Hide the web check's mark to see the login's VERSION_BAD show it again.
        Host.Find("m_loginFauled").SetActive(false);
        Login(Play.NewLogin(), "secret1");
        Assert.True(Play.Until(() => Play.Shown("m_loginFauled") && Play.Shown("m_startState")));
        Assert.False(Play.Shown("m_invalidLogin"));
        Assert.Equal("Start", Play.Scene);
        // The update button's store link is only logged, so it is checked in the output.
        Assert.Contains("play.google.com", Logged("click OnPressUpdate"));
    }

    [Fact]
    public void FormsLinksKeysCancelAndLostConnection()
    {
        Play.Begin();
        Assert.True(Play.Until(() => Play.Shown("m_message")));
        Play.Do("click OnPressCloseMessage");
        Assert.False(Play.Shown("m_message"));
        Play.Do("click OnPressShowLoginFromPassword");
        Assert.True(Play.Shown("m_input") && !Play.Shown("m_enterForm"));
        Play.Do("click OnPressOpenRegistration");
        Assert.True(Play.Shown("m_registrationForm") && !Play.Shown("m_input"));
        Play.Do("click OnPressCloseRegistration");
        Assert.True(Play.Shown("m_input") && !Play.Shown("m_registrationForm"));
        Play.Do("click OnPressCloseLoginFromPassword");
        Assert.True(Play.Shown("m_enterForm") && !Play.Shown("m_input"));
        // Tab opens the password form, and pressing it again closes it.
        Play.Do("key Tab");
        Assert.True(Play.Shown("m_input"));
        Play.Do("key Tab");
        Assert.False(Play.Shown("m_input"));
        string log = Logged("click OnOpenFB", "click OnOpenVK", "click OnOpenTW");
        Assert.Contains("facebook.com", log);
        Assert.Contains("vk.com", log);
        Assert.Contains("twitter.com", log);

        // Kept so the test can see Start reloaded with a new screen after cancelling.
        StartScreen before = Screen();
        Login(Play.NewLogin(), "secret1");
        // The connecting state shows right after submission, before any reply.
        Assert.True(Play.Shown("m_connectingState"));
        Play.Do("click OnPressCancelLogin");
        Assert.True(Play.Until(() => Play.Shown("StartScreen") && Screen() != before && RcClient.Instance.ConnectState == ERcConnectState.DISCONNECTED));
        Assert.True(Play.Shown("m_startState") && !Play.Shown("m_connectingState"));

        Play.Register();
        // Stopping the server drops the connection, which takes the game back to Start.
        Play.Server.Stop();
        Assert.True(Play.Until(() => Play.Scene == "Start" && Play.Shown("StartScreen")));

        Play.Do("key Escape");
        Assert.True(Host.QuitRequested);
        // Reset through reflection so later tests begin without a quit request.
        typeof(Host).GetProperty("QuitRequested").SetValue(null, false);
    }

    [Fact]
    public void OptionsFromStartAndSelectCharacter()
    {
        Play.Begin(o =>
        {
            PlayerPrefs.SetInt(GameSettings.PlayerPrefs_Sound, 0);
            PlayerPrefs.SetInt(GameSettings.PlayerPrefs_RenderQuality, 0);
        });
        Play.Do("click ShowOptionsDlg");
        Play.Wait(0.1f);
        Assert.True(Play.Shown("OptionsDlg(Clone)"));
        OptionsDlg dlg = Host.Find("OptionsDlg(Clone)").GetComponent<OptionsDlg>();
        // The region list stays locked until developer move is enabled.
        Assert.False(dlg.m_regionList.interactable);
        Play.Do("click OnEnableDevMove");
        Assert.True(dlg.m_regionList.interactable);
        Play.Do("dropdown m_regionList 0");
        Assert.Equal("203.0.113.10:5040", RcClient.Instance.Settings.ServerAddress);
        Play.Do("dropdown m_renderQualityList 3");
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        Play.Do("dropdown m_soundList 1");
        Assert.True(AudioListener.pause);
        Play.Do("toggle m_showFps on");
        Play.Do("click OnOpenControlsDlg");
        Assert.True(Play.Shown("m_controlsDlg") && !Play.Shown("m_optionsDlg"));
        Play.Do("click OnCloseControlsDlg");
        Assert.True(Play.Shown("m_optionsDlg") && !Play.Shown("m_controlsDlg"));
        Play.Do("click OnPressApply");
        Assert.True(Play.Until(() => !Play.Shown("OptionsDlg(Clone)")));
        // Apply saves the chosen values to the player preferences.
        Assert.Equal(1, PlayerPrefs.GetInt("show_fps"));
        Assert.Equal("203.0.113.10:5040", PlayerPrefs.GetString(GameSettings.PlayerPrefs_Region));

        Play.Register();
        Play.Do("click OnShowOptionsDlg");
        Play.Wait(0.1f);
        Assert.True(Play.Shown("OptionsDlg(Clone)"));
        Assert.False(Play.Shown("m_vehicleList"));
        dlg = Host.Find("OptionsDlg(Clone)").GetComponent<OptionsDlg>();
        // The reopened dialog shows the saved choices: region 0, quality 3 and sound 1.
        Assert.Equal(new[] { 0, 3, 1 }, new[] { dlg.m_regionList.value, dlg.m_renderQualityList.value, dlg.m_soundList.value });
        Play.Do("dropdown m_soundList 0");
        Assert.False(AudioListener.pause);
        // The sound change took effect live, but Cancel keeps the saved value of 0.
        Play.Do("click OnPressCancel");
        Assert.True(Play.Until(() => !Play.Shown("OptionsDlg(Clone)") && Play.Shown("m_vehicleList")));
        Assert.Equal(0, PlayerPrefs.GetInt(GameSettings.PlayerPrefs_Sound));
    }
}
