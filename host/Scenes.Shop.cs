using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    internal static partial class Scenes
    {
        /// <summary>The balances, the equipment screen (key Equipment), the lobby's models and the item shop with its buy popup, the featured kit.</summary>
        static partial void BuildShop(GameObject main, GameObject popups)
        {
            foreach (Enums.CurrencyType type in new[] { Enums.CurrencyType.GP, Enums.CurrencyType.GM })
            {
                GameObject balance = Label(main, type + "Balance", "").gameObject;
                balance.Add<CurrencySync>().Set("_type", type)
                    .Set("_display", balance.Add<CurrencyDisplay>().Set("_currencyAmount", balance.GetComponent<TMPro.TextMeshProUGUI>()));
            }

            KeyToggledUI equipment = Panel<KeyToggledUI>(main, "Equipment", "Equipment")
                .Set("_buttonId", ObmeLorInput.Options.Equipment).Set("_hideOnEscape", true);
            GameObject container = equipment.transform.Find("Container").gameObject;
            // The preview is a model in the world (outside the canvas), so it wakes with the scene; its snail parts lie
            // on an inactive object: they never run, the preview only shows.
            GameObject model = Obj("PreviewSnail");
            GameObject parts = Obj("Parts", model);
            parts.SetActive(false);
            EquipmentPreviewSpinner spinner = Obj("PreviewArea", container).Add<EquipmentPreviewSpinner>().Set("_modelToSpin", model.transform);
            EventTrigger.Entry drag = new EventTrigger.Entry { eventID = EventTriggerType.Drag };
            drag.callback.AddListener(spinner.Drag);
            spinner.gameObject.Add<EventTrigger>().triggers.Add(drag);
            equipment.gameObject.Add<UIEquipmentManager>()
                .Set("_keyToggledUI", equipment)
                .Set("_preview", model.Add<PreviewEquipmentController>().Set("_equipmentSlots", Prefabs.EquipmentSlots(model))
                    .Set("_snail", parts.Add<SnailController>()).Set("_movable", parts.Add<MovableController>()).Set("_damageable", parts.Add<DamageableController>())
                    .Set("_health", parts.Add<Health>()).Set("_deathController", parts.Add<AnimatedRespawnOnDeathController>()))
                .Set("_details", Obj("Details", container).Add<UIEquipmentDetails>())
                .Set("_className", Label(container, "ClassName", ""))
                .Set("_equipmentList", Obj("EquipmentList", container).Add<UIEquipmentList>()
                    .Set("_itemPrefab", Resources.Load<UIEquipmentItem>("GUI/UIEquipmentItem"))
                    .Set("_container", Obj("Items", container).transform));

            // The lobby's own models by game item id (PrefabManager): the mustache, with its bristles.
            GameObject mustache = Prefabs.SceneAsset("Scene/LobbyMustache", () => Obj("Bristles", Obj("LobbyMustache")).transform.parent.gameObject);
            Obj("PrefabManager").Add<PrefabManager>().Set("_prefabs", new System.Collections.Generic.List<PrefabManager.PrefabDetails>
                { new PrefabManager.PrefabDetails { gameItemId = "mustache", go = mustache } });

            ToggledUI shop = Panel<ToggledUI>(main, "Shop", "Item Shop").Set("_hideOnEscape", true);
            Button(main, "ShopButton", "Shop").gameObject.Add<OpenToggledUIButton>().Set("_toggledUI", shop);
            GameObject popup = Obj("PurchasePopup", popups);
            // The popup starts hidden, so nothing fills its blanks: the fields Display uses are set here.
            TMPro.TextMeshProUGUI cost = Label(popup, "Cost", "");
            UIPurchaseItemPopup purchase = popup.Add<UIPurchaseItemPopup>()
                .Set("_titleText", Label(popup, "Title", "")).Set("_description", Label(popup, "Description", ""))
                .Set("_icon", Obj("Icon", popup).Add<Image>()).Set("_typeIcon", Obj("TypeIcon", popup).Add<Image>())
                .Set("_costDisplay", cost.gameObject.Add<CurrencyDisplay>().Set("_currencyAmount", cost))
                .Set("_overlay", Label(popup, "Busy", "Buying...").gameObject)
                .Set("_buyButton", Button(popup, "Buy"))
                .Set("_closeButtons", new[] { Button(popup, "Close") });
            popup.SetActive(false);
            var slots = new System.Collections.Generic.List<UIItemShopItem>();
            for (int i = 1; i <= 7; i++)
            {
                GameObject slot = Obj("ShopSlot" + i, shop.transform.Find("Container").gameObject);
                slots.Add(slot.Add<UIItemShopItem>().Set("_button", slot.Add<Button>()).Set("_titleText", Label(slot, "Title", "")));
            }
            // The featured Steam kit with its kit popup (Buy opens the store page) and the blocking DLC popup; the popups wake and hide.
            GameObject kit = Obj("KitPopup", popups);
            GameObject featured = Button(main, "FeaturedKit").gameObject;
            featured.Add<UIFeaturedDLC>().Set("_button", featured.GetComponent<Button>())
                .Set("_purchaseKitPopup", kit.Add<UIPurchaseKitPopup>().Set("_buyButton", Button(kit, "BuyKit")).Set("_closeButton", Button(kit, "Close")))
                .Set("_dlcValidationOverlayPopup", Obj("DLCValidationPopup", popups).Add<DLCValidationOverlayPopup>());
            shop.gameObject.Add<UIItemShopManager>().Set("_storeId", "MainShop").Set("_purchaseItemPopup", purchase).Set("_shopItems", slots);
        }
    }
}
