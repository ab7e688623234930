// The host's part of Unity: project settings, typed input, the frame loop and a status line a step.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Game
{
    public const float FRAME_TIME = 1.0f / 60.0f;

    public static void Start()
    {
        // Reset wipes layers, Physics2D state, input and the random seed, so the settings below
        // must come after it.
        Engine.Reset();
        // Reset leaves Default at index 0, so these three names take indices 1, 2 and 3 in this
        // order.
        Engine.Layers.AddRange(new[] { "Ground", "Player", "Carryable" });
        Physics2D.gravity = new Vector2(0, -1200.0f);
        Physics2D.IgnoreLayerCollision(Scenes.PLAYER, Scenes.CARRYABLE);
        Scenes.Register();
        // LoadScene builds Splash at once, so Status can report it before any frame runs.
        Engine.LoadScene("Splash");
    }

    // One input line: the names held during the step, and optionally *N to hold them for N frames.
    public static string Step(string line)
    {
        List<string> held = new List<string>();
        int frames = 1;
        // Split drops empty words, so an empty line runs one frame with nothing held. "Jump Right
        // *30" holds Jump and Right for 30 frames; a later *N overrides an earlier one, *0 runs no
        // frames, and int.Parse throws on a non-number after the star.
        foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            if (word.StartsWith("*"))
            {
                frames = int.Parse(word.Substring(1));
            }
            else
            {
                held.Add(word);
            }
        }
        // Stops early once a frame sets QuitRequested, so the frames after an Application.Quit
        // call are skipped.
        for (int i = 0; i < frames && !Engine.QuitRequested; i++)
        {
            // The same names are held on every frame, so GetButtonDown is true only on the step's
            // first frame, and then only if the name wasn't held at the end of the previous step.
            Engine.RunFrame(FRAME_TIME, held);
        }
        return Status();
    }

    public static string Status()
    {
        // Invariant culture keeps '.' as the decimal point; for example, t=0.50 after 30 frames.
        string status = string.Format(CultureInfo.InvariantCulture, "{0} t={1:F2}", SceneManager.GetActiveScene().name, Time.time);
        Player player = Object.FindObjectOfType<Player>();
        if (player == null)
        {
            Splash splash = Object.FindObjectOfType<Splash>();
            return splash == null ? status : status + " esc-text=" + OnOff(splash.transform.FindChild("HoldEscToQuit").gameObject);
        }
        CharacterMovement movement = player.GetComponent<CharacterMovement>();
        BodyBlockManager manager = player.GetComponentInChildren<BodyBlockManager>();
        BodyBlock[] blocks = player.GetComponentsInChildren<BodyBlock>();
        // Offset of the selected block from the first block, in tiles; one tile right and one up
        // gives sel=(1,1). With no block selected it falls back to the first block, giving (0,0).
        Vector3 selected = ((blocks.FirstOrDefault(block => block.GetSelected()) ?? blocks[0]).transform.position - blocks[0].transform.position) / Scenes.TILE;
        // Type ids of the blocks that are carrying, joined with commas; an empty join prints as
        // "-".
        string carried = string.Join(",", blocks.Where(block => block.IsCarrying()).Select(block => block.GetCarryable().GetTypeId()));
        CarryTarget[] targets = Object.FindObjectsOfType<CarryTarget>();
        ExitSprite exit = Object.FindObjectOfType<ExitSprite>();
        HUD hud = Object.FindObjectOfType<HUD>();
        Transform indicator = hud.transform.FindChild("BlockIndicator");
        int full = 0, empty = 0;
        for (int i = 0; i < indicator.childCount; i++)
        {
            full += indicator.GetChild(i).FindChild("Full").gameObject.activeSelf ? 1 : 0;
            empty += indicator.GetChild(i).FindChild("Empty").gameObject.activeSelf ? 1 : 0;
        }
        return status + string.Format(CultureInfo.InvariantCulture,
            " pos={0} grounded={1} crouch={2} blocks={3}/{4} sel=({5:F0},{6:F0}) carry={7} targets={8}/{9} exit={10} hud={11}/{12} fade={13} popup={14} cam={15} particles={16}",
            (Vector2)player.transform.position, YesNo(movement.GetGrounded()), YesNo(player.transform.FindChild("FeetCrouch").gameObject.activeSelf),
            manager.GetCurrentBlocks(), manager.GetMaxBlocks(), selected.x, selected.y, carried == "" ? "-" : carried,
            targets.Count(target => target.IsFilled()), targets.Length, exit.GetComponent<SpriteRenderer>().sprite.name, full, empty,
            hud.transform.FindChild("Fade").GetComponent<Animator>().state, OnOff(hud.transform.FindChild("DeathPopup").gameObject),
            (Vector2)Camera.main.transform.position, Object.FindObjectOfType<SystemGame>().transform.childCount);
    }

    private static string YesNo(bool value) => value ? "yes" : "no";

    private static string OnOff(GameObject go) => go.activeSelf ? "on" : "off";
}
