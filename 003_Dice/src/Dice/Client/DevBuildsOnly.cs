/*
 * Component that destroys its own GameObject as soon as it awakes.
 */
namespace Dice.Client
{
    using Opencoding.CommandHandlerSystem;
    using UnityEngine;

    public class DevBuildsOnly : MonoBehaviour
    {

        void Awake()
        {
            Destroy(gameObject);
        }
    }
}
