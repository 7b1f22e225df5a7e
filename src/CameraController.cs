/*
 * Lets the mouse zoom and pan the main orthographic camera each frame.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    private Vector3 Origin;
    private Vector3 Diference;
    private bool Drag = false;

    private void LateUpdate()
    {
        if (Input.mouseScrollDelta != Vector2.zero)
        {
            Camera.main.orthographicSize -= Input.mouseScrollDelta.y;
            // Scrolling up shrinks the view, zooming in; size never drops below 1.
            Camera.main.orthographicSize = Camera.main.orthographicSize > 1 ? Camera.main.orthographicSize : 1;
        }

        if (Input.GetMouseButton(2))
        {
            Diference = Camera.main.ScreenToWorldPoint(Input.mousePosition) - Camera.main.transform.position;
            if (Drag == false)
            {
                Drag = true;
                Origin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }
        }
        else
        {
            Drag = false;
        }

        if (Drag)
        {
            // Origin is the world point grabbed at drag start, so subtracting the cursor's current
            // offset from the camera keeps that point under the cursor.
            Camera.main.transform.position = Origin - Diference;
        }
    }
}
