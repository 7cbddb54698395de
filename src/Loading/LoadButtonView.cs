/*
 * Button that asks the shared LoadingController to load nextScene, only on the first click.
 */
using Features.UI;
using UnityEngine;

namespace Features.Loading
{
    public class LoadButtonView : AbstractButton
    {
        [SerializeField]
        protected SceneInfo nextScene;
        protected bool isAlreadyClicked;
        protected override void OnClick()
        {
            // A second click is ignored here; LoadingController also ignores calls while a load is
            // running.
            if (isAlreadyClicked) return;
            LoadingController.Instance.LoadScene(nextScene);
            isAlreadyClicked = true;
        } 
    }
}
