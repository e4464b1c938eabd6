/*
 * Gives static shortcuts to the main game object and its managers and models, and shows the store
 * and info popups. Each call finds the object tagged "GameController" again and reads components
 * from it, so every helper needs that object to be active in the scene. ShowBuyPopup either opens
 * the requested store popup or explains through ShowInfoPopup why a purchase cannot be made now.
 */
using UnityEngine;
using BubbleLand;

namespace BubbleLand
{
    public static class GameHelpers
    {

        /// <summary>
        /// Passes the answer straight through from FacebookAndroid.isSessionValid.
        /// </summary>
        public static bool IsFacebookSessionValid() { return FacebookAndroid.isSessionValid();}

        public static GameObject GetMainGameObject() {
            // FindWithTag returns null when no active object has this tag, and every helper that
            // calls GetComponent on the result would then throw NullReferenceException.
            return GameObject.FindWithTag("GameController");
        }

        public static ApplicationManager GetApplicationManager() {
            return GetMainGameObject().GetComponent<ApplicationManager>();

        }

        public static BubbleAgeManager GetBubbleApplicationManager() {
            return GetMainGameObject().GetComponent<BubbleAgeManager>();
        }

        public static ConfigModel GetConfigModel() {
            // The "as" cast yields null when the model is not registered or has another type.
            return GetBubbleApplicationManager().GetModel(BubbleConsts.CONFIG_MODEL) as ConfigModel;
        }

        public static GameModel GetGameModel() {
            return GetBubbleApplicationManager().GetModel(BubbleConsts.GAME_MODEL) as GameModel;
        }

        public static PopupManager GetPopupManager() {
            return GetMainGameObject().GetComponent<PopupManager>();
        }

        public static void ShowBuyCoinsPopup() {
            ShowBuyPopup("BuyCoins_popup");
        }

        public static void ShowBuyLivesPopup() {
            ShowBuyPopup("BuyLives_popup");
        }

        public static void ShowBuyCashPopup() {
            ShowBuyPopup("BuyCash_popup");
        }

        static void ShowBuyPopup(string popupName) {
            var popupManager = GetPopupManager();
            var configModel = GetConfigModel();
            var gameModel = GetGameModel();

            GameObject popup = null;

            // The popup opens only when no product is waiting to be consumed, billing is supported
            // and at least one product is loaded.
            if (!configModel.isProductToConsume && configModel.isBillingSupported && configModel.mobileProducts.Count > 0) {
                popup = popupManager.CreatePopup(popupName);
            }else{
                var lastError = configModel.lastShopError;

                // A stored shop error wins. Otherwise the first matching reason is chosen. For
                // example, with billing supported, three products, no initialisation running and a
                // product waiting to be consumed, the text is "other_products_wait_for_handle".
                if(lastError == null){
                    if(configModel.shopInitializationInProgress){
                        lastError = gameModel.GetText("shop_initialization_in_progress");
                    }else if(!configModel.isBillingSupported){
                        lastError = gameModel.GetText("payments_not_supported");
                    }else if(configModel.mobileProducts.Count == 0){
                        lastError = gameModel.GetText("no_products_to_purchase");
                    }else{
                        lastError = gameModel.GetText("other_products_wait_for_handle");
                    }
                }

                // The general "try later" text goes on the first line and the specific reason on
                // the second.
                lastError = gameModel.GetText("cannot_make_purchase_try_later")+"\n"+lastError;
                GameHelpers.ShowInfoPopup(lastError);
                return;
            }

            // Reached only when creation was attempted; a null result is logged instead of shown.
            if(popup != null)
                popupManager.ShowPopup(popup);
            else
                Debug.LogError("Can't create popup '" + popupName + "'.");

        }

        public static void ShowInfoPopup(string message)
        {
            var popupManager = GetPopupManager();
            var gameModel = GetGameModel();

            // The "Info_popup" prefab must carry an InfoPopup component, or the next line throws
            // NullReferenceException.
            var popup = popupManager.CreatePopup("Info_popup");
            var popupComponent = popup.GetComponent<InfoPopup>();

            popupComponent.descriptionText.text = message;
            popupManager.ShowPopup(popup);
        }



    }
}
