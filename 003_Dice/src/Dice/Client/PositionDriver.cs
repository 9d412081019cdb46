using UnityEngine;

namespace Dice.Client
{
    /// <summary>
    /// The entity that moves this transform. It moves up and down within its parent, and
    /// other entities keep track of which PositionDriver is valid
    /// </summary>
    public class PositionDriver : MonoBehaviour
    {
    }

    /// <summary>
    /// Sets this transform's position with the aid of another PositionDriver, which should be a
    /// parent
    /// </summary>
    public class PositionPassenger : MonoBehaviour
    {
        [SerializeField] private PositionDriver _currentDriver;

        private Vector3 _origPos;
        private Vector3 _origDriverPos;
        private float _worldHeight;

        /// <summary>
        /// do this the latest you can
        /// </summary>
        private System.Collections.IEnumerator Start()
        {
            // Waiting one frame lets layout groups settle before the world corners and start
            // positions are read.
            yield return null;

            if (_currentDriver == null)
            {
                FindDriver();
            }

            if (_currentDriver != null)
            {
                Vector3[] corners = new Vector3[4];        
                GetComponent<RectTransform>().GetWorldCorners(corners);
                // corners[0] is bottom-left and corners[2] is top-right, so their y difference is
                // the rect's world height.
                _worldHeight = Mathf.Abs(corners[0].y - corners[2].y);

                _origPos = transform.position;
                _origDriverPos = _currentDriver.transform.position;
            }
        }

        private void LateUpdate()
        {
            // Vector3.zero means not yet captured, so a passenger whose real start is exactly the
            // origin never moves.
            if (_origPos != Vector3.zero)
            {
                Vector3 newPos = _currentDriver.transform.position;

                // Once the driver rises past one passenger height, the passenger trails it by that
                // height; until then it is held at or below its start.
                float height = newPos.y - _origDriverPos.y;
                if (height > _worldHeight)
                {
                    newPos.y -= _worldHeight;
                }
                else if (newPos.y > _origPos.y)
                {
                    newPos.y = _origPos.y;
                }

                transform.position = newPos;
            }
        }

        private void FindDriver()
        {
            // GetComponentInChildren searches the parent itself first, then siblings and their
            // children, in hierarchy order.
            _currentDriver = transform.parent.GetComponentInChildren<PositionDriver>();
        }
    }
}
