using UnityEngine;

namespace UI
{
    /// <summary>
    /// The in-battle menu: resume or leave the battle.
    /// </summary>
    public class BattleMenuDlg : MonoBehaviour
    {
        public void OnPressResume()
        {
            gameObject.SetActive(false);
        }

        public void OnPressExit()
        {
            Core.Game.Instance.EndGame();
            Application.LoadLevel("SelectCharacter");
        }
    }
}
