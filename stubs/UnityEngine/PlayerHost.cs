// Stand-in for the Unity player: the runner. Its caller registers the scenes; it reads typed
// commands, one a line, runs frames and prints what happened (the README lists the commands).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class PlayerHost
    {
        public static TextWriter Output { get; set; } = Console.Out;

        public static void Print(string pLine) => Output.WriteLine(pLine);

        public static void RegisterScene(string pName, Action pBuild) => Loop.Scenes[pName] = pBuild;

        /// <summary>Builds the named scene now; later loads happen through SceneManager.</summary>
        public static void LoadScene(string pName) => Loop.BuildScene(pName);

        public static void RunFrames(int pCount)
        {
            for (var i = 0; i < pCount && !Application.QuitRequested; i++)
                Loop.RunFrame();
        }

        public static void Run(TextReader pInput)
        {
            string line;
            while (!Application.QuitRequested && (line = pInput.ReadLine()) != null)
                Execute(line);
        }

        public static void Execute(string pLine)
        {
            var line = pLine.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return;
            Print("> " + line);
            var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var argument = parts.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
            switch (parts[0])
            {
                case "frame":
                    RunFrames(parts.Length > 1 ? int.Parse(parts[1]) : 1);
                    break;
                case "wait":
                    RunFrames((int)Math.Round(double.Parse(parts[1], CultureInfo.InvariantCulture) / Loop.DeltaTime));
                    break;
                case "key":
                    if (TryKey(parts, out var tapped))
                    {
                        Input.Press(tapped);
                        RunFrames(1);
                        Input.Release(tapped);
                        RunFrames(1);
                    }
                    break;
                case "hold":
                    if (TryKey(parts, out var held))
                        Input.Press(held);
                    break;
                case "release":
                    if (TryKey(parts, out var released))
                        Input.Release(released);
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), 0);
                    break;
                case "click":
                    var button = Find<Button>(argument, b => b.IsInteractable());
                    if (button == null)
                        Print($"no active, interactable button '{argument}'");
                    else
                        Click(button);
                    break;
                case "type":
                    var field = parts.Length > 1 ? Find<InputField>(parts[1], f => true) : null;
                    if (field == null)
                        Print($"no input field '{(parts.Length > 1 ? parts[1] : "")}'");
                    else
                        field.text = parts.Length > 2 ? parts[2] : "";
                    break;
                case "slide":
                    var slider = parts.Length > 1 ? Find<Slider>(parts[1], s => true) : null;
                    if (slider == null)
                        Print($"no slider '{(parts.Length > 1 ? parts[1] : "")}'");
                    else
                        slider.value = float.Parse(parts[2], CultureInfo.InvariantCulture);
                    break;
                case "ui":
                    PrintUI();
                    break;
                case "tree":
                    PrintTree(argument);
                    break;
                case "quit":
                    Application.QuitRequested = true;
                    break;
                default:
                    Print($"unknown command '{parts[0]}'");
                    break;
            }
        }

        /// <summary>A listener that throws is logged and the next command runs, as Unity's event system does.</summary>
        private static void Click(Button pButton)
        {
            try
            {
                pButton.onClick.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static bool TryKey(string[] pParts, out KeyCode oKey)
        {
            oKey = KeyCode.None;
            if (pParts.Length > 1 && Enum.TryParse(pParts[1], out oKey))
                return true;
            Print($"unknown key '{(pParts.Length > 1 ? pParts[1] : "")}'");
            return false;
        }

        internal static string PathOf(Transform pTransform) => pTransform.parent == null ? pTransform.name : PathOf(pTransform.parent) + "/" + pTransform.name;

        private static bool Matches(Component pComponent, string pName)
        {
            var path = PathOf(pComponent.transform);
            return pComponent.name == pName || path == pName || path.EndsWith("/" + pName);
        }

        private static T Find<T>(string pName, Func<T, bool> pCondition) where T : Component =>
            Object.FindObjectsOfType<T>().FirstOrDefault(c => Matches(c, pName) && c.gameObject.activeInHierarchy && pCondition(c));

        private static IEnumerable<Transform> Walk(Transform pTransform)
        {
            yield return pTransform;
            foreach (var child in pTransform.m_children.ToArray())
            {
                foreach (var descendant in Walk(child))
                    yield return descendant;
            }
        }

        private static IEnumerable<Transform> Roots() => Loop.Objects.Where(o => o.transform.parent == null).Select(o => o.transform).ToArray();

        /// <summary>Every visible Text (path: text) and Image sprite; visible means active, with its colour and every canvas group above it at alpha above 0.</summary>
        private static void PrintUI()
        {
            foreach (var transform in Roots().SelectMany(Walk))
            {
                if (!CanvasGroup.IsVisible(transform.gameObject))
                    continue;
                foreach (var graphic in transform.gameObject.GetComponents<Graphic>())
                {
                    if (!graphic.enabled || graphic.color.a <= 0)
                        continue;
                    if (graphic is Text text)
                        Print($"{PathOf(transform)}: {text.text.Replace("\n", " | ")}");
                    else if (graphic is Image image && image.sprite != null)
                        Print($"{PathOf(transform)}: [{image.sprite.name}]" + (image.fillAmount < 1 ? $" fill {image.fillAmount:0.00}" : ""));
                }
            }
        }

        private static void PrintTree(string pName)
        {
            var roots = string.IsNullOrEmpty(pName)
                ? Roots()
                : Loop.Objects.Select(o => o.transform).Where(t => t.name == pName || PathOf(t) == pName || PathOf(t).EndsWith("/" + pName)).ToArray();
            if (!roots.Any())
                Print($"no object '{pName}'");
            foreach (var root in roots)
                PrintNode(root, 0);
        }

        private static void PrintNode(Transform pTransform, int pDepth)
        {
            var gameObject = pTransform.gameObject;
            var components = gameObject.m_components.Where(c => !(c is Transform) && !c.m_destroyed)
                .Select(c => c is Animator animator && animator.Parameters.Any() ? $"Animator {string.Join(" ", animator.Parameters)}" : c.GetType().Name);
            var state = gameObject.activeSelf ? "" : " (inactive)";
            var tag = gameObject.tag == "Untagged" ? "" : $" tag={gameObject.tag}";
            var layer = gameObject.layer == 0 ? "" : $" layer={LayerMask.LayerToName(gameObject.layer)}";
            Print($"{new string(' ', pDepth * 2)}{gameObject.name}{state} {pTransform.position}{tag}{layer} [{string.Join(", ", components)}]");
            foreach (var child in pTransform.m_children.ToArray())
                PrintNode(child, pDepth + 1);
        }
    }
}
