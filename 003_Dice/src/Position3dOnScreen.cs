using UnityEngine;
///<summary>
/// Make sure to set the origin of the 3D object such that its pivot is in its center
/// Otherwise it may not be centered as expected.
/// </summary>
public class Position3dOnScreen : MonoBehaviour
{
    [SerializeField]
    Vector3 _viewportPoint;
    [SerializeField]
    float _distance = 500.0f;

    void Start () 
    {
        Position();
    }


    void Update () 
    {
        Position();
    }

    /// <summary>
    /// Places the object _distance units from the main camera along the ray through the viewport
    /// point, for example (0.5,0.5) for the screen centre. It runs every frame, so it follows
    /// camera movement.
    /// </summary>
    void Position()
    {
        var ray = Camera.main.ViewportPointToRay(_viewportPoint);
        transform.position = Camera.main.transform.position + (ray.direction * _distance);
    }

}
