// One bee of a hive (BubbleBeehive.FireDisaster, LosePopup's LOSE_POPUP_BEEZE flag). It flies
// to the swarm ("beezAnimation"); the first bee then shows the swarm for a while and ends the
// level in the lose popup, as the hawk does.
namespace BubblesEngine
{
    using System.Collections;
    using UnityEngine;

    public class BeezMovement : MonoBehaviour
    {
        /// <summary>
        /// Index of the bee in its hive; bee 0 opens the lose popup.
        /// </summary>
        public int animationId;

        private static readonly float FLIGHT_TIME = 1.0f;
        private static readonly float SWARM_TIME = 1.0f;

        public void startMoveBeez()
        {
            StartCoroutine(MoveBeez());
        }

        private IEnumerator MoveBeez()
        {
            GameObject swarm = GamePlayUserData.beezAnimationContainer;
            Vector3 home = transform.position;
            Vector3 target = swarm != null ? swarm.transform.position : home;

            for (float time = 0; time < FLIGHT_TIME; time += Time.deltaTime)
            {
                transform.position = Vector3.Lerp(home, target, time / FLIGHT_TIME);
                yield return null;
            }
            // The bee joins the swarm and is back in its hive for a later attack.
            transform.position = home;

            if (animationId != 0)
            {
                yield break;
            }

            if (swarm != null)
            {
                swarm.SetActive(true);
                if (swarm.animation != null)
                {
                    swarm.animation.Play();
                }
            }
            yield return new WaitForSeconds(SWARM_TIME);
            if (swarm != null)
            {
                swarm.SetActive(false);
            }

            // Shooting is unfrozen before the popup, so a repair plays on.
            PlayerControler.freezeShootForBubblesLogic = false;
            BubbleConsts.LOSE_POPUP_BEEZE = true;
            PopupManager popupManager = BubbleLand.GameHelpers.GetPopupManager();
            popupManager.ShowPopup(popupManager.CreatePopup("Lose_popup"));
        }
    }
}
