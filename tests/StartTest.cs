/*
 * Runs the startup scene frame by frame with console output captured. It checks that login opens
 * the lobby and that stamina polls are logged only while the lobby is open. It then checks what
 * was saved: the config file and the guest account.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTest : GameTest
{
    [Fact]
    public void FirstSceneLogsInOpensTheLobbyAndPollsStaminaOnlyThere()
    {
        managers.AddComponent<NetworkManager>();
        GameObject initialize = new GameObject("UIInitialize");
        initialize.AddComponent<UIInitialize>();
        // Any poll of an earlier scene is long past.
        Time.time += 1000;
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is the only sign of a stamina request. The finally block restores it even
        // when an assertion fails.
        Console.SetOut(output);
        List<int> pollFrames = new List<int>();
        try
        {
            for (int frame = 1; frame <= 130; frame++)
            {
                // Remembering the length means only this frame's new output is searched, which
                // pins each poll to its frame.
                int logged = output.ToString().Length;
                PlayerLoop.RunFrame(1f);
                if (output.ToString().Substring(logged).Contains("reqUpdateStamina 0 0 0"))
                {
                    pollFrames.Add(frame);
                }
            }
            Assert.NotNull(UILobby.main);
            // Clearing UILobby.main stands for leaving the lobby. Seventy one-second frames is
            // longer than the 62-frame gap between polls, so a poll that still ran would show.
            UILobby.main = null;
            int lobbyLeft = output.ToString().Length;
            for (int frame = 0; frame < 70; frame++)
            {
                PlayerLoop.RunFrame(1f);
            }
            Assert.DoesNotContain("reqUpdateStamina", output.ToString().Substring(lobbyLeft));
        }
        finally
        {
            Console.SetOut(console);
        }
        // The lobby opens after DataManager's first Update; polls then come every staminaRegen + 1 s.
        Assert.Equal(new List<int> { 2, 64, 126 }, pollFrames);
        Assert.False(initialize.activeSelf);
        // The config is saved as an empty JSON object, and the guest save holds an account named
        // Guest.
        Assert.Equal("{}", Decrypt(SaveFile("Config")));
        Assert.Equal("Guest", JsonUtility.FromJson<DataStateAccount>(Decrypt(SaveFile("GuestSave"))).NickName);
    }
}
