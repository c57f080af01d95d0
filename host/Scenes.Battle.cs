using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    internal static partial class Scenes
    {
        /// <summary>
        /// The match HUD (health, ammo, reload, crosshairs, aim marker, lock-on warning, hit arrows,
        /// floating text, screen flash, respawn countdown), the effect pools and a health pickup.
        /// </summary>
        static partial void BuildBattle(GameObject main, GameObject popups)
        {
            // Every piece below hangs under BattleHUD, so hiding that object hides the whole HUD.
            GameObject hud = Obj("BattleHUD", main);
            GameObject health = Obj("HealthBar", hud);
            GameObject ammo = Obj("Ammo", hud);
            GameObject crosshairs = Obj("Crosshairs", hud);
            GameObject lockOn = Obj("LockOn", hud);
            GameObject reload = Obj("Reload", hud);
            // CantFire sits under Reload, so it is hidden whenever Reload is.
            GameObject cantFire = Obj("CantFire", reload);
            Label(cantFire, "Reloading", "Reloading");
            GameObject aim = Obj("AimMarker", hud);
            Label(aim, "Marker", "(aim)");
            // The match's own HUD manager (Scenes.Match.cs) gets the battle's pieces: a second one would destroy itself.
            (main.GetComponentInChildren<GameModeUIManager>() ?? hud.Add<GameModeUIManager>())
                .Set("_reloadTimer", reload.Add<UIReloadTimer>().Set("_reload", reload.Add<Image>()).Set("_cantFire", cantFire.Add<Image>()))
                .Set("_aimIndicator", aim.Add<WeaponAimIndicator>().Set("_rect", aim.Add<RectTransform>()).Set("_canvasGroup", aim.Add<CanvasGroup>()))
                .Set("_localHealthBar", health.Add<UIRadialHealthBarController>()
                    .Set("_fillbar", health.Add<Image>()).Set("_healthValue", Label(health, "Health", "100")))
                .Set("_weaponDisplay", ammo.Add<UIWeaponDisplay>()
                    .Set("_shotsRemaining", Label(ammo, "Shots", "0")).Set("_magazineSize", Label(ammo, "Magazine", "0")))
                .Set("_crosshairs", crosshairs.Add<CrosshairsController>().Set("_container", crosshairs.transform))
                .Set("_crosshairVisuals", crosshairs.Add<CanvasGroup>())
                .Set("_lockIndicator", lockOn.Add<UILockOnController>().Set("_warning", Label(lockOn, "Warning", "LOCKED ON").gameObject))
                .Set("_hitIndicator", Obj("HitIndicator", hud).Add<HitIndicationManager>());

            // The arrow template is inactive so the template itself never shows. Pool then moves
            // it under its pool.
            GameObject arrow = Obj("HitIndicationArrow");
            arrow.SetActive(false);
            // Each arrow lives for 1 second.
            arrow.Add<HitIndicationController>().Set("_lifeTime", 1f).Set("_rect", arrow.Add<RectTransform>());
            Label(arrow, "Arrow", "(hit)");
            // The arrow pool sits under the HUD because the arrows are UI.
            Pool(hud, arrow);

            // A template kept under an inactive holder: its copies come out active.
            GameObject templates = Obj("Templates", hud);
            templates.SetActive(false);
            GameObject floating = Obj("FloatingText", templates);
            floating.Add<FloatingText>().Set("_textMesh", Label(floating, "Text", "")).Set("_rect", floating.Add<RectTransform>());
            Obj("FloatingTextManager", hud).Add<FloatingTextManager>()
                .Set("_floatingTextPrefab", floating.GetComponent<FloatingText>());
            Obj("ScreenFlasher", hud).Add<ScreenFlasher>();
            GameObject countdown = Obj("Countdown", hud);
            countdown.Add<UICountdown>()
                .Set("_countdown", Label(countdown, "Time", "")).Set("_description", Label(countdown, "Description", ""));

            foreach (string effect in new[] { "Explosion", "MuzzleFlash" })
            {
                GameObject particles = Obj(effect);
                // Same as the arrow: the template is inactive before it is pooled.
                particles.SetActive(false);
                particles.Add<ParticleSystemDespawnOnPlayComplete>().Set("_particleSystem", particles.Add<ParticleSystem>());
                // Effects are world objects, so their pools sit at the scene root, outside the
                // canvas.
                Pool(null, particles);
            }

            // A health pack a few metres behind each team's spawn points (Scenes.Match.cs), out of the line of fire.
            foreach (float x in new[] { -20f, 20f })
            {
                GameObject pickup = Obj("HealthPickup");
                // Layer 2 is Unity's built-in Ignore Raycast layer.
                pickup.layer = 2;
                // The team spawns stand at z 0 and 5, so z -6 is 6 m behind the first one. x ±20
                // matches the red and blue spawn x.
                pickup.transform.position = new Vector3(x, 0f, -6f);
                // Fixed scene view IDs must be unique in the scene: 900 is the red side and 901
                // the blue side, apart from 10 and 501.
                pickup.Add<PhotonView>().viewID = x < 0f ? 900 : 901;
                BoxCollider area = pickup.Add<BoxCollider>();
                // As a trigger, the 2×1×2 box is walked through rather than blocking.
                area.isTrigger = true;
                area.size = new Vector3(2f, 1f, 2f);
                pickup.Add<HealthPickup>().Set("_catalogId", "healthPickup").Set("_pickupItem", Label(pickup, "HealthPack", "Health pack").gameObject);
            }
        }

        /// <summary>A SmartPool of the (inactive) template.</summary>
        private static void Pool(GameObject parent, GameObject template)
        {
            // The pool object is "ExplosionPool", while its PoolName stays "Explosion".
            SmartPool pool = Obj(template.name + "Pool", parent).Add<SmartPool>();
            pool.PoolName = template.name;
            pool.Prefab = template;
            // SetParent with false keeps the template's local position and scale.
            template.transform.SetParent(pool.transform, false);
        }
    }
}
