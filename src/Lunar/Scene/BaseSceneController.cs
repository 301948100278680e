using UnityEngine;

namespace Lunar.Scene
{
    /// <summary>
    /// The controller of a scene; BaseSceneLoadManager hands it the data of the scene change.
    /// </summary>
    public class BaseSceneController : MonoBehaviour
    {
        public virtual void SetupData(string jsonData)
        {
        }
    }
}
