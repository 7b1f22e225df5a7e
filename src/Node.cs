/*
 * Draws one tree node and keeps its child links legible while nodes are dragged. Each frame Update
 * refreshes the label and root pointer, records snap targets for each child, draws connecting
 * lines, then pulls any child that was moved above or past its parent back into place. left and
 * right are set by BTree during insertion, and the mouse handlers let a node be dragged on a
 * camera-facing plane and select its tree on release.
 */
using UnityEngine;
using UnityEngine.UI;

public class Node : MonoBehaviour
{
    public Text TextBox;
    public LineRenderer LeftLine;
    public LineRenderer RightLine;
    public Image Pointer;

    public Transform ConnectionPoint;
    public Transform LeftConnectionPoint;
    public Transform RightConnectionPoint;

    public int Level = 0;
    public int value;

    private bool isRoot = false;

    public Node left;
    public Node right;

    Plane dragPlane;
    Vector3 offset;

    Vector2 leftChildPositionVertical;
    Vector2 rightChildPositionVertical;
    Vector2 leftChildPositionHorizontal;
    Vector2 rightChildPositionHorizontal;

    void Awake()
    {
        left = null;
        right = null;
    }

    void Update()
    {
        // The pointer marks only the root of the selected tree; nodes are parented under their
        // BTree, which is how the lookup finds it.
        Pointer.gameObject.SetActive(isRoot && GetComponentInParent<BTree>().isSelected);
        TextBox.text = value.ToString();

        if (left == null)
        {
            leftChildPositionVertical = Vector2.zero;
            leftChildPositionHorizontal = Vector2.zero;
        }
        else
        {
            // Vertical keeps the child's height on this node's column, horizontal keeps its column
            // at this node's height; CheckPositions picks between them.
            leftChildPositionVertical = new Vector2(transform.position.x, left.transform.position.y);
            leftChildPositionHorizontal = new Vector2(left.transform.position.x, transform.position.y);
        }

        if (right == null)
        {
            rightChildPositionVertical = Vector2.zero;
            rightChildPositionHorizontal = Vector2.zero;
        }
        else
        {
            rightChildPositionVertical = new Vector2(transform.position.x, right.transform.position.y);
            rightChildPositionHorizontal = new Vector2(right.transform.position.x, transform.position.y);
        }

        CheckConnections();
        CheckPositions();
    }

    public void SetRoot(bool isRoot)
    {
        this.isRoot = isRoot;
    }

    public void SetValue(int value)
    {
        this.value = value;
    }

    void CheckPositions()
    {
        if (left == null && right == null){ return; }

        if (left != null)
        {
            // A left child must stay left of and not above its parent. With the parent at (0,0), a
            // child dragged to (2,-3) goes to (0,-3), one at (-2,1) to (-2,0), and one at (2,1)
            // onto the parent itself.
            if (left.transform.position.x > transform.position.x && left.transform.position.y > transform.position.y)
            {
                left.transform.position = transform.position;
            }
            else
            {
                if (left.transform.position.x > transform.position.x)
                {
                    left.transform.position = leftChildPositionVertical;
                }
                else if(left.transform.position.y > transform.position.y)
                {
                    left.transform.position = leftChildPositionHorizontal;
                }
            }
        }

        if (right != null)
        {
            // Mirror of the left case: a right child must stay right of and not above its parent.
            if (right.transform.position.y > transform.position.y && right.transform.position.x < transform.position.x)
            {
                right.transform.position = transform.position;
            }
            else
            {
                if (right.transform.position.x < transform.position.x)
                {
                    right.transform.position = rightChildPositionVertical;
                }
                else if (right.transform.position.y > transform.position.y)
                {
                    right.transform.position = rightChildPositionHorizontal;
                }
            }
        }
    }

    void CheckConnections()
    {
        if (left == null && right == null)
        {
            // With no children both lines collapse to zero length so nothing is drawn.
            LeftLine.SetPositions(new Vector3[2] { Vector3.zero, Vector3.zero });
            RightLine.SetPositions(new Vector3[2] { Vector3.zero, Vector3.zero });
        }

        if (left != null)
        {
            Vector3[] positions = new Vector3[2];
            positions[0] = LeftConnectionPoint.position;
            positions[1] = left.ConnectionPoint.position;
            LeftLine.SetPositions(positions);
        }

        if (right != null)
        {
            Vector3[] positions = new Vector3[2];
            positions[0] = RightConnectionPoint.position;
            positions[1] = right.ConnectionPoint.position;
            RightLine.SetPositions(positions);
        }
    }

    private void OnMouseDown()
    {
        // The plane faces the camera through the node, and offset keeps the grab point under the
        // cursor instead of snapping the node's center to it.
        dragPlane = new Plane(Camera.main.transform.forward, transform.position);
        var camRay = Camera.main.ScreenPointToRay(Input.mousePosition);

        dragPlane.Raycast(camRay, out float planeDist);
        offset = transform.position - camRay.GetPoint(planeDist);
    }

    private void OnMouseDrag()
    {
        var camRay = Camera.main.ScreenPointToRay(Input.mousePosition);

        dragPlane.Raycast(camRay, out float planeDist);
        transform.position = camRay.GetPoint(planeDist) + offset;

    }

    private void OnMouseUp()
    {
        // Releasing a node selects the tree it belongs to.
        Manager.Instance.SelectTree(GetComponentInParent<BTree>());
    }
}
