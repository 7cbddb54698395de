using UnityEngine;
using UnityEngine.UI;

namespace Features.UI
{
    /// <summary>
    /// A view drawing through the Image on its object.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public abstract class AbstractImageView : MonoBehaviour
    {
        protected Image image;

        protected virtual void Awake()
        {
            image = GetComponent<Image>();
        }
    }
}
