/*
 * Tests the scene end to end: each test rebuilds it with Program.Load and sends command lines
 * through Program.Run, or calls the Manager directly. It then checks node values, world positions,
 * selection and camera state. Expected positions follow from the camera that Load sets up, where
 * 37.5 px make a unit and the screen centre (400, 300) starts at world (0, 0).
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test loads the scene through the start and drives it with the user's commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, and Load resets the stub's static state, so no
    /// test sees another's objects.
    /// </summary>
    public GameTests()
    {
        Program.Load();
    }

    static Node[] Nodes => Object.FindObjectsOfType<Node>();

    /// <summary>
    /// Single fails the test if no node, or more than one node, holds the value.
    /// </summary>
    static Node Find(int value) => Nodes.Single(n => n.value == value);

    static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    static void Near(float x, float y, Vector3 actual)
    {
        Assert.Equal(x, actual.x, 0.01f);
        Assert.Equal(y, actual.y, 0.01f);
    }

    /// <summary>
    /// Two trees: the first with 50, 30 and 70, the second, selected, with 5, its root 200 px left of the first root.
    /// </summary>
    static void TwoTrees()
    {
        // The middle-button pan moves the first root to px (600, 300), and the second tree then
        // appears at the camera, 200 px or about 5.33 units to its left.
        Run("tree", "type 50 30 70", "add", "pan 400 300 600 300", "tree", "type 5", "add");
    }

    [Fact]
    public void TreeAddsASelectedTreeAtTheCamera()
    {
        // Panning first moves the camera off the origin, so the check shows that the tree follows
        // the camera.
        Run("pan 400 300 300 200");
        string screen = Program.Run("tree");

        BTree tree = Object.FindObjectsOfType<BTree>().Single();
        Assert.True(tree.isSelected);
        Assert.Equal((Vector2)Camera.main.transform.position, (Vector2)tree.transform.position);
        Assert.Contains("add node on", screen);
    }

    [Fact]
    public void AddInsertsTheNumbersAsNodes()
    {
        Run("tree", "type 50 30 x 70 30");
        string screen = Program.Run("add");

        Assert.Equal(new[] { 50, 30, 70 }, Nodes.Select(n => n.value));
        Near(-7.5f, -5, Find(30).transform.position);
        Near(7.5f, -5, Find(70).transform.position);
        Assert.Contains("input \"\"", screen);
        Assert.Contains("tree 1: 50 at (0, 0) px (400, 300) pointer, lines (-0.5, -0.5)-(-7.5, -4.5) (0.5, -0.5)-(7.5, -4.5)", screen);

        // Added again while 60 65 67 still go in: 68 hangs under 67, made in the same frame.
        Program.Manager.InputField.text = "60 65 67";
        Program.Manager.AddNewNode();
        PlayerLoop.Frame();
        Program.Manager.InputField.text = "80 68";
        Run("add");
        Assert.Same(Find(68), Find(67).right);
    }

    [Fact]
    public void KeyFOrganizesTheSelectedTree()
    {
        Run("tree", "type 50 30 70 20", "key Return", "key F");

        Assert.All(Nodes, n => Assert.Equal(0, n.transform.position.x));
        Near(0, -9.17f, Find(20).transform.position);
    }

    [Fact]
    public void DeleteRemovesTheSelectedTreeAndSelectsTheFirst()
    {
        TwoTrees();
        Run("delete");

        Assert.Equal(new[] { 50, 30, 70 }, Nodes.Select(n => n.value));
        Assert.True(Object.FindObjectsOfType<BTree>()[0].isSelected);
        Run("delete");
        Assert.Empty(Nodes);
        Assert.False(Program.Manager.AddNode.interactable);
    }

    [Fact]
    public void ClickSelectsTheTreeOfTheNode()
    {
        TwoTrees();
        Run("click 600 300");

        Assert.Equal(new[] { 50 }, Nodes.Where(n => n.Pointer.gameObject.activeSelf).Select(n => n.value));
    }

    [Fact]
    public void DragMovesTheNodeAndSelectsItsTree()
    {
        TwoTrees();
        // Node 30 sits at world (-7.5, -5), which is px (318.75, 112.5), within the 18.75 px
        // collider radius of (330, 120). The drag moves it 200 px left and 100 px down.
        Run("drag 330 120 130 20");

        Node node = Find(30);
        Near(-7.5f - 200 / 37.5f, -5 - 100 / 37.5f, node.transform.position);
        Assert.Equal(node.ConnectionPoint.position, Find(50).LeftLine.GetPosition(1));
        Assert.True(Find(50).Pointer.gameObject.activeSelf);
    }

    [Fact]
    public void ScrollZoomsTheCamera()
    {
        // Load sets the size to 8, so scrolling 3 leaves 5.
        Run("scroll 3");

        Assert.Equal(5, Camera.main.orthographicSize);
    }

    [Fact]
    public void PanKeepsTheGrabbedPointUnderTheCursor()
    {
        Vector3 grabbed = Camera.main.ScreenToWorldPoint(new Vector3(100, 500, 0));
        Run("pan 100 500 300 200");

        Near(grabbed.x, grabbed.y, Camera.main.ScreenToWorldPoint(new Vector3(300, 200, 0)));
    }

    [Fact]
    public void AddInsertsNothingForAnEmptyFieldOrNoNumbers()
    {
        Run("tree", "add", "type x y", "add");

        Assert.Empty(Nodes);
    }

    [Fact]
    public void InsertPlacesOneNodeAFrameWithTheStepShrinking()
    {
        Run("tree", "type 50 30 20 40");
        int frame = Time.frameCount;
        Run("add");

        // Four numbers, placed one a frame, take four frames in all through Run's loop.
        Assert.Equal(frame + 4, Time.frameCount);
        // Grandchildren sit 5 / 1.2 below their parent and 1.5 times that to either side.
        Near(-7.5f - 1.5f * 5 / 1.2f, -5 - 5 / 1.2f, Find(20).transform.position);
        Near(-7.5f + 1.5f * 5 / 1.2f, -5 - 5 / 1.2f, Find(40).transform.position);
    }

    /// <summary>
    /// 30 is the left child and 70 the right child of 50 at (0, 0); 37.5 px make a unit.
    /// </summary>
    [Theory]
    [InlineData(30, 475, 375, 0, 0)]
    [InlineData(30, 475, 225, 0, -2)]
    [InlineData(30, 325, 375, -2, 0)]
    [InlineData(70, 325, 375, 0, 0)]
    [InlineData(70, 325, 225, 0, -2)]
    [InlineData(70, 475, 375, 2, 0)]
    public void CheckPositionsPutsAChildBackOnItsSide(int value, int x, int y, float expectedX, float expectedY)
    {
        Run("tree", "type 50 30 70", "add");
        Vector3 start = Camera.main.WorldToScreenPoint(Find(value).transform.position);
        // The targets are read at 37.5 px a unit from (400, 300). (475, 375) is world (2, 2),
        // above and right of the root, so left child 30 is put back to (0, 0). At (475, 225),
        // world (2, -2), it only loses its x.
        Run($"drag {start.x} {start.y} {x} {y}");

        Near(expectedX, expectedY, Find(value).transform.position);
    }

    [Fact]
    public void ManagerIgnoresAddAndDeleteWithoutATree()
    {
        // With no tree, add leaves the typed 5 in the field, and neither Return nor delete changes
        // anything.
        Run("type 5", "add", "key Return", "delete");

        Assert.Empty(Nodes);
        Assert.Equal("5", Program.Manager.InputField.text);
    }

    [Fact]
    public void ZoomStopsAtOne()
    {
        // 8 less 7.5 would give 0.5, which is below the floor of 1.
        Run("scroll 7.5");

        Assert.Equal(1, Camera.main.orthographicSize);
    }
}
