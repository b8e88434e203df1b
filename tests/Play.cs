using System;
using Core;
using MMO.Client.Unity.Reseption;
using ServerHost = Server.ServerHost;
using ServerOptions = Server.ServerOptions;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>
/// Drives the game the way a player does: the stand-in server in-process on free ports, the start
/// (example/) with its typed commands, real-time frames.
/// </summary>
public static class Play
{
    static ServerHost s_server;
    static int s_iAccounts;

    public static ServerHost Server { get { return s_server; } }

    /// <summary>
    /// Leaves any battle and connection, (re)starts the server with these options on the ports of
    /// the first start, and loads the Start scene.
    /// </summary>
    public static void Begin(Action<ServerOptions> configure = null)
    {
        if (s_server != null)
        {
            if (Core.Game.Instance.NetGame != null)
            {
                Core.Game.Instance.EndGame();
            }
            if (RcClient.Instance.ConnectState != MMO.Client.Unity.Reseption.ERcConnectState.DISCONNECTED)
            {
                RcClient.Instance.Disconnect();
            }
            Example.Start.Frames(0.2f);
            s_server.Stop();
        }
        else
        {
            Environment.SetEnvironmentVariable("STANDIN_PREFS", System.IO.Path.GetTempFileName());
        }
        var options = new ServerOptions();
        options.ReceptionPort = s_server == null ? 0 : s_server.ReceptionPort;
        options.WebPort = s_server == null ? 0 : s_server.WebPort;
        options.GamePort = s_server == null ? 0 : s_server.GamePort;
        if (configure != null)
        {
            configure(options);
        }
        s_server = new ServerHost(options);
        s_server.Start();
        Environment.SetEnvironmentVariable("STANDIN_PORTS", "5040:" + s_server.ReceptionPort + ",80:" + s_server.WebPort);
        // Other tests build their own Rc, which takes over Rc.Instance; the battle takes its token there.
        MMO.Client.Unity.Reseption.Rc.Instance = RcClient.Instance.Rc;
        PlayerPrefs.SetInt("selected", 2);
        Example.Start.Setup();
        Example.Start.Frames(0.3f);
    }

    public static string Do(string command)
    {
        return Example.Start.Command(command);
    }

    public static void Wait(float fSeconds)
    {
        Example.Start.Frames(fSeconds);
    }

    /// <summary>Runs frames until the condition holds or the time is up; returns the condition.</summary>
    public static bool Until(Func<bool> condition, float fSeconds = 10)
    {
        for (float t = 0; t < fSeconds && !condition(); t += 0.1f)
        {
            Example.Start.Frames(0.1f);
        }
        return condition();
    }

    public static bool Shown(string strName)
    {
        return Host.Find(strName) != null;
    }

    public static string Scene
    {
        get { return Application.loadedLevelName; }
    }

    /// <summary>A fresh login name for this run.</summary>
    public static string NewLogin()
    {
        return "p" + Environment.ProcessId + "x" + (++s_iAccounts);
    }

    /// <summary>Registers a new account from the Start screen and waits for SelectCharacter.</summary>
    public static string Register()
    {
        string strLogin = NewLogin();
        Do("click OnPressOpenRegistration");
        Do("type m_regLogin " + strLogin);
        Do("type m_regPassword secret1");
        Do("type m_regPasswordCopy secret1");
        Do("click OnPressTryRegistration");
        if (!Until(() => Scene == "SelectCharacter"))
        {
            throw new InvalidOperationException("registration did not reach SelectCharacter");
        }
        Wait(0.5f);
        return strLogin;
    }

    /// <summary>From SelectCharacter: starts a battle with the selected vehicle and waits for the own tank.</summary>
    public static void EnterBattle()
    {
        Do("click OnPressStartBtn");
        if (!Until(() => Core.Game.Instance.Rules != null && Core.Game.Instance.Rules.LocalPlayer != null && Core.Game.Instance.NetGame.Avatar != null, 15))
        {
            throw new InvalidOperationException("the battle did not start");
        }
        Wait(0.5f);
    }
}
