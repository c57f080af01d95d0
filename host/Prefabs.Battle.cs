using UnityEngine;
using UnityEngine.Headless;
using static Host.Build;

namespace Host
{
    /// <summary>The battle's prefabs (weapons, ammunition) and the snail's battle parts.</summary>
    internal static partial class Prefabs
    {
        /// <summary>Layers: snail hit boxes are hit by shots; the snail's own body collider is not.</summary>
        public const int SnailLayer = 8, HitBoxLayer = 9;

        static partial void RegisterBattle()
        {
            foreach (string weapon in new[] { "Cannon", "Rocket" })
            {
                Engine.RegisterPrefab("Weapons/" + weapon, () => Weapon(weapon));
            }
            foreach (string shell in new[] { "CannonShell", "Rocket" })
            {
                Engine.RegisterPrefab("Ammunition/" + shell, () => Shell(shell));
            }
        }

        /// <summary>Health, hit boxes, weapon-driven movement, death and respawn, and the owner's cameras.</summary>
        static partial void AddBattleParts(GameObject snail)
        {
            snail.layer = SnailLayer;
            // The root's collider (pickups, lock-on) is a small foot inside the hit box, so shots find the hit box first.
            CapsuleCollider body = snail.Add<CapsuleCollider>();
            body.center = new Vector3(0f, 0.2f, 0f);
            body.radius = 0.2f;
            SnailController controller = snail.Add<SnailController>();
            snail.Add<NetworkedSnailController>().Set("_snail", controller);
            Health health = snail.Add<Health>();
            StickyMovableController movable = snail.Add<StickyMovableController>();
            Rigidbody rigidBody = snail.Add<Rigidbody>();
            rigidBody.isKinematic = true; // moved by its controllers, not by gravity

            GameObject hitBox = Obj("HitBox", snail);
            hitBox.layer = HitBoxLayer;
            DamageableController damageable = snail.Add<DamageableController>().Set("_damageableSections",
                new System.Collections.Generic.List<DamageableSection> { hitBox.Add<DamageableSection>().Set("_collider", HitBox(hitBox)) });

            GameObject cameras = Obj("Cameras", snail);
            CameraMode aim = Obj("AimCamera", cameras).Add<CameraMode>();
            aim.transform.localPosition = new Vector3(0f, 2f, -5f);
            CameraStateController cam = cameras.Add<CameraStateController>()
                .Set("_aimCamera", aim)
                .Set("_deathCamera", Obj("DeathCamera", cameras).Add<CameraMode>());
            controller.Set("_cam", cam);

            EquipmentController equipment = snail.Add<EquipmentController>()
                .Set("_snail", controller).Set("_movable", movable).Set("_damageable", damageable).Set("_health", health);
            snail.Add<Animator>();
            equipment.Set("_deathController", snail.Add<AnimatedRespawnOnDeathController>()
                .Set("_snail", controller).Set("_damageable", damageable).Set("_animator", snail.GetComponent<Animator>())
                .Set("_stickyMovable", movable).Set("_rigidBody", rigidBody).Set("_lockOnCollider", body).Set("_camera", cam).Set("_equipment", equipment)
                .Set("_flingablePrefabs", snail.Add<FlingableList>()));
        }

        private static BoxCollider HitBox(GameObject go)
        {
            BoxCollider box = go.Add<BoxCollider>();
            box.center = new Vector3(0f, 0.75f, 0f);
            box.size = new Vector3(1f, 1.5f, 2f);
            return box;
        }

        /// <summary>A weapon model: its BaseWeapon turns a barrel whose muzzle sits clear of the snail's body.</summary>
        private static GameObject Weapon(string name)
        {
            GameObject weapon = Obj(name);
            weapon.Add<LoadoutController>();
            GameObject barrel = Obj("Barrel", weapon);
            barrel.transform.localPosition = new Vector3(0f, 1f, 0f);
            GameObject muzzle = Obj("Muzzle", barrel);
            muzzle.transform.localPosition = new Vector3(0f, 0f, 1.5f);
            weapon.Add<BaseWeapon>().Set("_aimManager", barrel.Add<WeaponAimManager>()
                .Set("_muzzle", muzzle.transform)
                .Set("_aimLayers", (LayerMask)(1 | 1 << HitBoxLayer)));
            return weapon;
        }

        /// <summary>A networked shell that flies ballistically and bursts on impact.</summary>
        private static GameObject Shell(string name)
        {
            GameObject shell = Obj(name);
            shell.layer = 2; // not affectable: its own sweep must not find it
            shell.Add<PhotonView>();
            SphereCollider trigger = shell.Add<SphereCollider>();
            trigger.radius = 0.2f;
            trigger.isTrigger = true;
            BallisticAmmunitionPropulsion propulsion = shell.Add<BallisticAmmunitionPropulsion>()
                .Set("_rigidBody", shell.Add<Rigidbody>());
            DamagingExplosiveAmmunitionEffect effect = shell.Add<DamagingExplosiveAmmunitionEffect>()
                .Set("_collider", trigger).Set("_propulsion", propulsion)
                .Set("_affectableLayers", (LayerMask)(1 | 1 << HitBoxLayer))
                .Set("_impactEffectPoolName", "Explosion");
            shell.Add<Ammunition>().Set("_propulsion", propulsion).Set("_effect", effect).Set("_launchEffectPoolName", "MuzzleFlash");
            return shell;
        }
    }
}
