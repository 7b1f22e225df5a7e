/*
 * Owns the list of trees, tracks which one is selected, and routes buttons and keys to it;
 * Instance lets each Node report clicks back here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Manager : MonoBehaviour
{
    public Button AddNode;

    public BTree TreePrefab;

    public InputField InputField;

    BTree selectedTree;

    List<BTree> trees = new List<BTree>();

    public static Manager Instance;

    private void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        AddNode.interactable = trees.Count > 0;
        // F calls Organize on the selected tree; Return submits the input text, only while some
        // tree exists.
        if (Input.GetKeyDown(KeyCode.F) && selectedTree != null)
        {
            selectedTree.Organize(selectedTree.root);
        }

        if (Input.GetKeyDown(KeyCode.Return) && trees.Count > 0)
        {
            AddNewNode();
        }
    }

    public void AddTree()
    {
        BTree tree = Instantiate(TreePrefab, new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0), Quaternion.identity);
        trees.Add(tree);
        SelectTree(tree);
    }

    public void AddNewNode()
    {
        selectedTree.AddNode(InputField.text);
        InputField.text = string.Empty;
    }

    public void DeleteTree()
    {
        if (selectedTree == null) { return; }
        // The tree is taken out of the list before SelectTree runs, so it isn't touched again; the
        // first remaining tree, or none, becomes selected.
        trees.Remove(selectedTree);
        selectedTree.ClearTree();
        Destroy(selectedTree.gameObject);
        if (trees.Count > 0)
        {
            SelectTree(trees[0]);
        }
        else
        {
            SelectTree(null);
        }
    }

    public void SelectTree(BTree tree)
    {
        // Clears the flag on every listed tree so at most one shows its root pointer.
        foreach (var bTree in trees)
        {
            bTree.isSelected = false;
        }
        selectedTree = tree;
        if (tree != null)
        {
            tree.isSelected = true;
        }
    }
}
