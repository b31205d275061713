/*
 * Shows or hides this main menu view to follow the scene loader: it takes the current main-menu
 * state on Awake, then follows each later main-menu load until it is destroyed.
 */
using TPLib;
using Kingdom.Application.Generic;

namespace Kingdom.Menu.MainMenu
{
    public class MainMenuView : View<MainMenuView>
    {
        protected override void Awake()
        {
            base.Awake();

            Display(TPSingleton<SceneLoader>.Instance.IsMainMenuActive());
            TPSingleton<SceneLoader>.Instance.OnMainMenuLoaded += Display;
        }

        protected override void Refresh() { }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (TPSingleton<SceneLoader>.Exist())
            {
                TPSingleton<SceneLoader>.Instance.OnMainMenuLoaded -= Display;
            }
        }
    }
}
