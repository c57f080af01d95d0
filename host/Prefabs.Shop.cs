using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    internal static partial class Prefabs
    {
        /// <summary>Models by the catalog's PrefabName / MaterialName (the weapons are the battle's), the rarity colours, the list item.</summary>
        static partial void RegisterShop()
        {
            // Each path is a catalog PrefabName. Each one registers a bare model with a renderer.
            foreach (string path in new[] { "Equipment/VikingHelmet", "Equipment/Mustache", "Equipment/BunnyEars", "Equipment/GooglyEyes", "Equipment/Backpack", "Tombstones/Stone" })
            {
                // The object takes the part after the first slash, so "Equipment/VikingHelmet"
                // gives "VikingHelmet". Each foreach pass has its own path, so each builder keeps
                // its own.
                Engine.RegisterPrefab(path, () => Obj(path.Substring(path.IndexOf('/') + 1)).Add<MeshRenderer>().gameObject);
            }
            // The material is created with no shader and carries only its name, GoldShell.
            Engine.RegisterPrefab("Materials/GoldShell", () => new Material((Shader)null) { name = "GoldShell" });
            Engine.RegisterPrefab("RarityToColorList", RarityColors);
            Engine.RegisterPrefab("GUI/UIEquipmentItem", EquipmentItem);
        }

        /// <summary>The snail's equipment slots, on the networked snail built by Prefabs.Network.cs.</summary>
        static partial void AddEquipmentSlots(GameObject snail)
        {
            // Set fills the controller's private list by field name. Renaming "_equipmentSlots"
            // breaks this only at run time.
            snail.Add<EquipmentController>().Set("_equipmentSlots", EquipmentSlots(snail));
        }

        /// <summary>One slot per item type under the model; the shell's skin goes on the model's renderer.</summary>
        public static List<EquipmentSlot> EquipmentSlots(GameObject model)
        {
            List<EquipmentSlot> slots = new List<EquipmentSlot>();
            foreach (Constants.ItemType type in new[] { Constants.ItemType.weapon, Constants.ItemType.helmet, Constants.ItemType.face, Constants.ItemType.ears, Constants.ItemType.eyes, Constants.ItemType.bag, Constants.ItemType.tombstone })
            {
                // Slots are named after the enum value: helmet gives "helmetSlot".
                slots.Add(Obj(type + "Slot", model).Add<PrefabEquipmentSlot>().Set("_type", type));
            }
            // The shell is a skin slot, not a prefab slot: it works on the shell renderer instead
            // of placing a model.
            Renderer shell = Obj("Shell", model).Add<MeshRenderer>();
            // The shell slot is added last, after the seven prefab slots, so the list always holds
            // eight.
            slots.Add(shell.gameObject.Add<SkinEquipmentSlot>().Set("_type", Constants.ItemType.shell).Set("_renderers", new[] { shell }));
            return slots;
        }

        private static Object RarityColors()
        {
            RarityToColorList list = ScriptableObject.CreateInstance<RarityToColorList>();
            // The list field is private, so it is filled by reflection. If "_rarityToColor" is
            // renamed, GetField returns null and SetValue throws.
            typeof(RarityToColorList).GetField("_rarityToColor", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(list, new List<RarityToColor>
            {
                new RarityToColor { Rarity = Rarity.Common, Color = Color.white },
                new RarityToColor { Rarity = Rarity.Uncommon, Color = Color.green },
                new RarityToColor { Rarity = Rarity.Rare, Color = Color.blue },
                new RarityToColor { Rarity = Rarity.Epic, Color = new Color(0.6f, 0.2f, 0.8f, 1f) }
            });
            return list;
        }

        private static GameObject EquipmentItem()
        {
            GameObject item = Obj("UIEquipmentItem");
            // Each mark is a label's GameObject, not its text component.
            item.Add<UIEquipmentItem>()
                .Set("_button", item.Add<Button>())
                .Set("_icon", Obj("Icon", item).Add<Image>())
                .Set("_name", Label(item, "Name", ""))
                .Set("_equippedMark", Label(item, "Equipped", "(equipped)").gameObject)
                .Set("_lockedMark", Label(item, "Locked", "(locked)").gameObject);
            return item;
        }
    }
}
