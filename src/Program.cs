/*
 * Builds the scene in code, then reads one command per line from standard input and prints a text
 * picture of the screen after each. Load must run before Run or Show, because both read the static
 * Manager and Camera.main that it sets up. Run sets the static Input fields or calls the Manager,
 * then advances the player loop until every coroutine has finished. Show finds its trees and nodes
 * through FindObjectsOfType, so prefab objects never appear in it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part: builds the scene that the editor would hold, takes the user's actions as typed
/// commands, runs frames and prints what the screen shows.
/// </summary>
public static class Program
{
    public static Manager Manager;

    static void Main()
    {
        Load();
        Console.WriteLine(Show());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Run(line));
        }
    }

    public static void Load()
    {
        // Reset empties the object list, the coroutine queue, the frame count and the mouse state,
        // so calling Load again, as each test does, starts from an empty scene.
        PlayerLoop.Reset();
        GameObject camera = new GameObject();
        // An orthographicSize of 8 makes the 600 px screen height span 16 units, which is 37.5 px
        // a unit. A z of -10 keeps the camera in front of objects at z 0, and the click ray needs
        // that.
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>().orthographicSize = 8;
        camera.AddComponent<CameraController>();

        // As a prefab, this object and its children stay out of FindObjectsOfType and out of the
        // frame calls; Instantiate clears the flag on each copy.
        GameObject nodeObject = new GameObject { isPrefab = true };
        Node node = nodeObject.AddComponent<Node>();
        nodeObject.AddComponent<SphereCollider>();
        node.TextBox = Child(nodeObject, 0, 0).AddComponent<Text>();
        node.LeftLine = Child(nodeObject, 0, 0).AddComponent<LineRenderer>();
        node.RightLine = Child(nodeObject, 0, 0).AddComponent<LineRenderer>();
        node.Pointer = Child(nodeObject, 0, 1.5f).AddComponent<Image>();
        node.ConnectionPoint = Child(nodeObject, 0, 0.5f).transform;
        node.LeftConnectionPoint = Child(nodeObject, -0.5f, -0.5f).transform;
        node.RightConnectionPoint = Child(nodeObject, 0.5f, -0.5f).transform;

        GameObject treeObject = new GameObject { isPrefab = true };
        treeObject.AddComponent<BTree>().NodePrefab = node;

        GameObject canvas = new GameObject();
        Manager = canvas.AddComponent<Manager>();
        Manager.TreePrefab = treeObject.GetComponent<BTree>();
        Manager.AddNode = Child(canvas, 0, 0).AddComponent<Button>();
        Manager.InputField = Child(canvas, 0, 0).AddComponent<InputField>();
        // This frame runs Start on the live behaviours before the first command arrives.
        PlayerLoop.Frame();
    }

    static GameObject Child(GameObject parent, float x, float y)
    {
        GameObject child = new GameObject();
        child.transform.parent = parent.transform;
        child.transform.localPosition = new Vector3(x, y, 0);
        return child;
    }

    /// <summary>
    /// Carries out one command, runs frames until no coroutine waits, and returns the screen.
    /// </summary>
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Words that are not finite numbers, such as x, NaN or Infinity, are dropped, which sets
        // count to -1 so every case that needs numbers rejects the line; for example, 'click 10 x'
        // gives 1 number for 2 words.
        float[] numbers = words.Skip(1).Select(word => float.TryParse(word, out float number) ? number : float.NaN).Where(float.IsFinite).ToArray();
        int count = numbers.Length == words.Length - 1 ? numbers.Length : -1;
        switch (words.FirstOrDefault())
        {
            case "tree":
                Manager.AddTree();
                break;
            case "delete":
                Manager.DeleteTree();
                break;
            case "add":
                if (Manager.AddNode.interactable)
                {
                    Manager.AddNewNode();
                }
                break;
            case "type":
                // The field gets everything after the first five characters, 'type ', with its
                // spacing kept; a bare 'type' clears the field.
                Manager.InputField.text = line.Length > 5 ? line.Substring(5) : "";
                break;
            // IsDefined rejects numeric words such as 'key 7' that TryParse accepts, so only None,
            // Return and F get through.
            case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key) && Enum.IsDefined(key):
                Input.keyDown = key;
                break;
            case "click" when count == 2:
            case "drag" when count == 4:
                Press(0, numbers);
                break;
            // Button 2 is the middle button.
            case "pan" when count == 4:
                Press(2, numbers);
                break;
            case "scroll" when count == 1:
                Input.mouseScrollDelta = new Vector2(0, numbers[0]);
                break;
            default:
                return $"unknown command or bad numbers: {line}";
        }
        // At least one frame always runs, and that frame delivers the key, scroll or mouse
        // release. The loop then keeps going while any coroutine waits.
        do
        {
            PlayerLoop.Frame();
        }
        while (PlayerLoop.Waiting);
        return Show();
    }

    /// <summary>
    /// Button down at the first point for a frame, moved to the last point for a frame, released there.
    /// </summary>
    static void Press(int button, float[] numbers)
    {
        // For a click, the last two numbers are the first two, so only one down frame runs and the
        // release comes in Run's loop as OnMouseUp. A drag gets a second down frame at the end
        // point, which sends OnMouseDrag.
        Input.mouseButtons[button] = true;
        Input.mousePosition = new Vector3(numbers[0], numbers[1], 0);
        PlayerLoop.Frame();
        Input.mousePosition = new Vector3(numbers[^2], numbers[^1], 0);
        if (numbers.Length > 2)
        {
            PlayerLoop.Frame();
        }
        Input.mouseButtons[button] = false;
    }

    static string Show()
    {
        Camera camera = Camera.main;
        string screen = $"frame {Time.frameCount}, camera {At(camera.transform.position)} size {camera.orthographicSize:0.##}, add node {(Manager.AddNode.interactable ? "on" : "off")}, input \"{Manager.InputField.text}\"";
        BTree[] trees = Object.FindObjectsOfType<BTree>();
        Node[] nodes = Object.FindObjectsOfType<Node>();
        for (int i = 0; i < trees.Length; i++)
        {
            // Nodes are grouped under the nearest BTree above them, and trees are numbered from 1
            // in object-list order.
            foreach (Node node in nodes.Where(n => n.GetComponentInParent<BTree>() == trees[i]))
            {
                screen += $"\n  tree {i + 1}: {node.TextBox.text} at {At(node.transform.position)} px {At(camera.WorldToScreenPoint(node.transform.position))}"
                    + $"{(node.Pointer.gameObject.activeSelf ? " pointer" : "")}, lines {At(node.LeftLine.GetPosition(0))}-{At(node.LeftLine.GetPosition(1))} {At(node.RightLine.GetPosition(0))}-{At(node.RightLine.GetPosition(1))}";
            }
        }
        return screen;
    }

    /// <summary>
    /// The Vector2 parameter drops z; the 0.## format prints at most two decimals, so 4 prints as
    /// 4.
    /// </summary>
    static string At(Vector2 point)
    {
        return $"({point.x:0.##}, {point.y:0.##})";
    }
}
