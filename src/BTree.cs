/*
 * Builds a binary search tree of spawned Node objects from typed integers. AddNode parses the text
 * and starts a coroutine that inserts one value per frame, positioning each node below and beside
 * its parent as it descends. The nodes list holds every spawned node so ClearTree can destroy
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BTree : MonoBehaviour
{
    public Node NodePrefab;

    [HideInInspector]
    public Node root = null;

    public bool isSelected;

    List<Node> nodes = new List<Node>();

    void Start()
    {
        root = null;
    }

    public void AddNode(string input)
    {
        // Tokens that aren't integers, including empty ones from double spaces, are dropped, so "3
        // x 7" inserts 3 and 7.
        string[] tokens = input.Split(' ');
        List<int> values = new List<int>();
        for (int i = 0; i < tokens.Length; i++)
        {
            if (int.TryParse(tokens[i], out int value)) { values.Add(value); }
        }
        StartCoroutine(AddNodes(values));
    }

    int CountNodes(Node tree)
    {
        int count = 1;
        if (tree == null) { return 0; }

        count += CountNodes(tree.left);
        count += CountNodes(tree.right);

        return count;
    }

    public void Organize(Node current)
    {
        if (current == null) { return; }
        Organize(current.left);
        // Each node takes the root's x and keeps its own y, so the walk stacks the whole tree in
        // one vertical column under the root.
        Vector2 position = new Vector2(root.transform.position.x, current.transform.position.y);
        current.transform.position = position;
        Organize(current.right);
    }

    IEnumerator AddNodes(List<int> values)
    {
        for (int i = 0; i < values.Count; i++)
        {
            // Duplicates are skipped with no frame wait; a value repeated within one input is
            // caught too, as each insert finishes before the yield.
            if (!ContainsNode(root, values[i]))
            {
                Node node = Instantiate(NodePrefab, new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0), Quaternion.identity, transform);
                node.SetValue(values[i]);
                if (root == null)
                {
                    root = node;
                    node.SetRoot(true);
                }
                // For the first node this call finds the root equal to itself and leaves it at the
                // camera position where it was spawned.
                AddNodeRecursively(root, node, 5);
                nodes.Add(node);
                yield return new WaitForEndOfFrame();
            }
        }
    }

    Node AddNodeRecursively(Node current, Node newNode, float distance)
    {
        if (current == null)
        {
            return newNode;
        }

        if (newNode.value < current.value)
        {
            Vector2 position = current.transform.position;
            // Distance shrinks by 1.2 per level: from 5, a child sits 7.5 across and 5 down, a
            // grandchild 6.25 across and about 4.17 down from its parent.
            position.x -= distance * 1.5f;
            position.y -= distance;
            newNode.transform.position = position;
            current.left = AddNodeRecursively(current.left, newNode, distance / 1.2f);
        }
        else if (newNode.value > current.value)
        {
            Vector2 position = current.transform.position;
            position.x += distance * 1.5f;
            position.y -= distance;
            newNode.transform.position = position;
            current.right = AddNodeRecursively(current.right, newNode, distance / 1.2f);
        }

        return current;
    }

    bool ContainsNode(Node current, int value)
    {
        if (current == null)
        {
            return false;
        }

        if (value == current.value)
        {
            return true;
        }
        else if (value < current.value)
        {
            return ContainsNode(current.left, value);
        }
        else
        {
            return ContainsNode(current.right, value);
        }
    }

    public void ClearTree()
    {
        foreach (Node node in nodes)
        {
            Destroy(node.gameObject);
        }
    }
}
