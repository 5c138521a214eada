// The console host: it does the engine's part for the farm scene, reads the player's commands one a line and prints
// what the screen would show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.DateTime.Logic;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ElleLia.VF.Breeding.Example
{
    /// <summary>
    /// Runs commands against the scene: look, use, show, click, slider, hover, escape, wait, sleep, quests, save,
    /// load, inventory.
    /// </summary>
    public class Host
    {
        private readonly TextWriter _output;
        private GameObject _hovered;

        public FarmScene Scene { get; private set; }

        public Host(TextWriter p_output, FarmScene p_scene = null)
        {
            _output = p_output;
            Scene = p_scene ?? FarmScene.Build();
        }

        public static void Main()
        {
            var host = new Host(Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                host.Execute(line);
            }
        }

        /// <summary>
        /// Each line is split on spaces with empty entries dropped, so "use  feeder" gives the
        /// words "use" and "feeder". A blank line returns before any frame runs and before anything
        /// is echoed.
        /// </summary>
        public void Execute(string p_line)
        {
            string[] words = p_line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }

            // The scene runs one frame before the command acts, so every command sees the scene
            // after at least one more frame.
            Scene.RunFrame();
            string argument = words.Length > 1 ? words[1] : null;
            // The third word is a 1-based position, so "click Buy 2" picks the second visible Buy
            // button. A missing or non-numeric third word gives 1.
            int index = words.Length > 2 && int.TryParse(words[2], out int n) ? n : 1;
            // The minutes stay 0 when the argument is missing or is not an unsigned integer. The
            // "wait" and "sleep" guards then fail, and those commands reach the default message.
            ulong.TryParse(argument, out ulong minutes);
            _output.WriteLine($"> {p_line}");
            // A case whose when guard fails, for an unknown target, no open panel, a missing
            // element or a bad number, falls through to the default message.
            switch (words[0])
            {
                case "look" when Target(argument) is { } target:
                    Scene.Interaction.LookAt(target);
                    // LookAt only sets up the prompt, so an object that offers nothing leaves no
                    // active panel.
                    if (Scene.Prompt.ActivePanel == null)
                    {
                        Say($"Nothing to interact with on {argument}.");
                    }
                    else
                    {
                        Print(Scene.Prompt.ActivePanel.transform);
                    }

                    break;
                case "use" when Target(argument) is { } target:
                    // Another frame runs before OpenPanel is read, so the panel is reported only
                    // after the interaction has had a frame to open it.
                    bool started = Scene.Interaction.TryInteract(target);
                    Scene.RunFrame();
                    Say(started && Scene.OpenPanel != null ? $"{Scene.OpenPanel.PanelReferences.PanelTransform.name} opened." : $"Can't use {argument}.");
                    break;
                case "show" when Panel() is { } panel:
                    Print(panel);
                    break;
                case "click" when Find<Button>(argument, index) is { } button:
                    // The click is sent straight to the button with an empty PointerEventData, so
                    // no raycast or event system is involved.
                    button.OnPointerClick(new PointerEventData());
                    break;
                // This takes the first visible slider in the open panel, whatever its name. The
                // argument is the new value, for example "slider 0.5".
                case "slider" when Find<Slider>(null, 1) is { } slider && float.TryParse(argument, out float value):
                    slider.value = value;
                    break;
                // This picks the Nth visible element with a pointer-enter handler. It then prints
                // every object under the scene root whose name ends in "(Tooltip)", wherever it
                // sits.
                case "hover" when Find<Transform>(argument, index, x => x.GetComponent<IPointerEnterHandler>() != null) is { } element:
                    Hover(element.gameObject);
                    foreach (Transform tooltip in Scene.Root.GetComponentsInChildren<Transform>().Where(x => x.name.EndsWith("(Tooltip)")))
                    {
                        Print(tooltip);
                    }

                    break;
                case "escape":
                    // Hover is cleared first, so exit handlers run while the panel still exists.
                    Hover(null);
                    Scene.Input.PerformClosePanel();
                    break;
                case "wait" when minutes > 0:
                    Scene.Clock.Wait(minutes);
                    SayTime();
                    break;
                case "sleep" when minutes > 0:
                    Scene.Clock.Sleep(minutes);
                    SayTime();
                    break;
                case "quests":
                    foreach (var node in Scene.Quests.Nodes)
                    {
                        Say($"{node.GetObjectiveText()} - {(node.IsProcessed ? "done" : "in progress")}");
                    }

                    break;
                case "save" when argument != null:
                    Scene.Saving.Save(argument);
                    Say($"Saved to {argument}.");
                    break;
                // File.Exists is false for a null argument, so "load" without a path gives the
                // unknown-command message.
                case "load" when File.Exists(argument):
                    // The old scene is unloaded and a fresh one is built before loading, so
                    // nothing from the current session carries over except what the file holds.
                    Scene.Unload();
                    Scene = FarmScene.Build();
                    Scene.Saving.Load(argument);
                    Say($"Loaded {argument}.");
                    break;
                case "inventory":
                    Say($"Silver: {Scene.Inventory.GetCurrencyAmount()}");
                    // The lookup is required, so a player without this manager throws instead of
                    // printing.
                    Say($"Items: {Describe(Scene.Player.GetElement<ElleLia.VF.Items.Inventory.Logic.InventoryObjectManager>(true).Inventory)}");
                    Say($"Cowshed chest: {Describe(Scene.Cowshed.Chest.Inventory)}");
                    Say($"Apiary chest: {Describe(Scene.Apiary.Chest.Inventory)}");
                    Say($"Feeder: {Scene.Feeder.CurrentAmount}");
                    break;
                default:
                    Say($"Can't do \"{p_line}\": unknown command, name or value.");
                    break;
            }
        }

        /// <summary>
        /// Unknown or missing names give null, which fails the "look" and "use" guards.
        /// </summary>
        private IInteractableObjectManager Target(string p_name) => p_name switch
        {
            "feeder" => Scene.Feeder,
            "plate" => Scene.CowshedPlate,
            "apiary" => Scene.ApiaryPlate,
            _ => null
        };

        /// <summary>
        /// This is null when no panel is open; Find and "show" rely on that to do nothing.
        /// </summary>
        private Transform Panel() => Scene.OpenPanel?.PanelReferences.PanelTransform;

        /// <summary>
        /// The old element gets pointer-exit before the new one gets pointer-enter. Either side may
        /// be null, in which case its handlers are simply skipped.
        /// </summary>
        private void Hover(GameObject p_object)
        {
            foreach (IPointerExitHandler handler in _hovered?.GetComponents<IPointerExitHandler>() ?? new IPointerExitHandler[0])
            {
                handler.OnPointerExit(new PointerEventData());
            }

            _hovered = p_object;
            foreach (IPointerEnterHandler handler in _hovered?.GetComponents<IPointerEnterHandler>() ?? new IPointerEnterHandler[0])
            {
                handler.OnPointerEnter(new PointerEventData());
            }
        }

        /// <summary>
        /// The Nth visible component of that object name in the open panel, in screen order.
        /// </summary>
        private T Find<T>(string p_name, int p_index, Func<T, bool> p_filter = null) where T : Component
        {
            // The index goes through Skip(p_index - 1), so 0 or a negative index skips nothing and
            // returns the first match. A null name matches any object. The order is the
            // depth-first order of Visible.
            Transform panel = Panel();
            return panel == null ? null : Visible(panel).Select(x => x.GetComponent<T>())
                .Where(x => x != null && (p_name == null || x.name == p_name) && (p_filter?.Invoke(x) ?? true)).Skip(p_index - 1).FirstOrDefault();
        }

        private static IEnumerable<Transform> Visible(Transform p_transform)
        {
            // An inactive object, or one whose CanvasGroup alpha is exactly 0, hides its whole
            // subtree: the method returns before yielding it or any child.
            if (!p_transform.gameObject.activeSelf || p_transform.GetComponent<CanvasGroup>() is { alpha: 0f })
            {
                yield break;
            }

            // The parent is yielded before its children, in pre-order. Print depends on this to
            // know whether a parent was already handled.
            yield return p_transform;
            foreach (Transform child in p_transform)
            {
                foreach (Transform visible in Visible(child))
                {
                    yield return visible;
                }
            }
        }

        /// <summary>
        /// Prints the visible texts, images and buttons under a view; each list row on one numbered line.
        /// </summary>
        private void Print(Transform p_view)
        {
            // Rows are the runtime elements of every UiElement under the view, inactive ones
            // included. Visible still decides which of them get printed.
            var rows = new HashSet<Transform>(p_view.GetComponentsInChildren<UiElement>(true).SelectMany(x => x.RuntimeElements));
            var rowNumbers = new Dictionary<Transform, int>();
            var done = new HashSet<Transform>();
            foreach (Transform transform in Visible(p_view))
            {
                // Visible yields parents first, so marking each skipped child as done carries the
                // skip down to every depth below a printed row.
                if (done.Contains(transform.parent))
                {
                    done.Add(transform);
                    continue;
                }

                if (rows.Contains(transform))
                {
                    // Rows are counted per parent, starting at 1. A list with three visible rows
                    // prints "Row 1", "Row 2" and "Row 3", and a second list under another parent
                    // starts again at 1.
                    rowNumbers[transform.parent] = rowNumbers.GetValueOrDefault(transform.parent) + 1;
                    Say($"  {transform.name} {rowNumbers[transform.parent]}: {string.Join(", ", Visible(transform).Select(Describe).Where(x => x != null))}");
                    done.Add(transform);
                    continue;
                }

                if (Describe(transform) is { } line)
                {
                    Say(line);
                }
            }
        }

        private static string Describe(Transform p_transform)
        {
            // A colour suffix is added only when the Graphic is not plain white.
            string color = p_transform.GetComponent<Graphic>() is { } graphic && graphic.color != Color.white ? $" ({graphic.color})" : "";
            // Cases are tried in order. Text that is enabled and not empty comes first; empty text
            // falls through to the button, slider and arrow checks. A Graphic that matches neither
            // the text nor the image case is reported by the later checks, or not at all.
            return p_transform.GetComponent<Graphic>() switch
            {
                TextMeshProUGUI { enabled: true } text when text.text != "" => $"{p_transform.name}: {text.text}{color}",
                Image { sprite: not null } image => $"{p_transform.name}: <{image.sprite.name}>",
                _ when p_transform.GetComponent<Button>() is { } button => button.interactable ? $"[{p_transform.name}]" : $"[{p_transform.name} (disabled)]",
                _ when p_transform.GetComponent<Slider>() is { } slider => $"{p_transform.name}: {slider.value} of {slider.minValue}..{slider.maxValue}",
                _ when p_transform.name.EndsWith("_Arrow") => $"{p_transform.name}: {(p_transform.localScale.y < 0f ? "flipped" : "shown")}",
                _ => null
            };
        }

        /// <summary>
        /// Each stack shows as its scheme's name and amount, for example "Milk 3, Honey 1". An
        /// inventory without stacks shows "empty".
        /// </summary>
        private static string Describe(Inventory p_inventory) =>
            p_inventory.Stacks.Count == 0 ? "empty" : string.Join(", ", p_inventory.Stacks.Select(x => $"{x.Scheme.Data.Name} {x.Amount}"));

        private void SayTime()
        {
            GameDay day = Scene.Clock.Day;
            // DayIndex counts from 0 and is shown from 1, with hour and minute in two digits:
            // DayIndex 0 at 6:05 prints "Day 1, 06:05".
            Say($"Day {day.DayIndex + 1}, {day.Hour:00}:{day.Minute:00}");
        }

        private void Say(string p_line) => _output.WriteLine(p_line);
    }
}
