// Test helper: a battle (BattleScene) with both fighters ready to fight, and the parts a fight's
// clips and physics stand for.
//
//   var bm = FighterTestKit.Fight(gm);   // no intro: runs until both fighters are controllable;
//                                        // optional: configure each fighter prefab, set up the scene
//   var hb = FighterTestKit.AddHitbox<Hitbox>(bm.P1, h => h.damage = 100);  // inactive, under child 3
//   hb.gameObject.SetActive(true);       // where the attack's clip would turn it on
//   FighterTestKit.Touch(hb, bm.P2);     // OnTriggerEnter2D with P2's hurtbox, as physics would
//
// Before the fighters spawn it gives each prefab a tagged hurtbox collider (child 7), the inspector
// flags for air jump, air dash, hit cancels, items and super, and blank prefabs for the effects,
// projectiles and burst they spawn, named as below (clones are named "<name>(Clone)"). Effects
// last 10 frames, the item effect 30, the burst 27; the fireball waits 2 frames, then flies 5 s;
// the beam lasts 60 frames.
using System;
using UnityEngine;
using static BattleScene;

public static class FighterTestKit
{
    public static BattleManager Fight(GameManager gm, Action<_Character> configure = null, Action<BattleManager> scene = null)
    {
        gm.canIntro = false;
        var bm = Build(gm);
        scene?.Invoke(bm);
        foreach (var prefab in new[] { bm.noraPrefab, bm.deirdrePrefab, bm.noraTrainingPrefab }) Equip(prefab, configure);
        PlayerLoop.RunUntil(() => bm.P1 != null && bm.P1.isControllable && bm.P2.isControllable);
        return bm;
    }

    static void Equip(GameObject prefab, Action<_Character> configure)
    {
        var c = prefab.GetComponent<_Character>();
        var hurtbox = prefab.transform.GetChild(7).gameObject;
        hurtbox.tag = "Hurtbox";
        hurtbox.AddComponent<BoxCollider2D>();
        (c.canAirJump, c.canAirDash, c.canHitCancel, c.canUseItems, c.canUseSuper) = (true, true, true, true, true);
        c.dustEffect = Effect<HitEffect>("Dust", e => e.durationMax = 10);
        c.gustEffect = Effect<HitEffect>("Gust", e => e.durationMax = 10);
        c.magicSparkEffect = Effect<HitEffect>("MagicSpark", e => e.durationMax = 10);
        c.defaultHitEffect = Effect<HitEffect>("HitEffect", e => e.durationMax = 10);
        c.blockEffect = Effect<BlockEffect>("BlockEffect", e => e.duration = 10);
        c.guardbreakEffect = Effect<BlockEffect>("GuardbreakEffect", e => e.duration = 10);
        c.itemUseEffect = Effect<ItemUseEffect>("ItemUseEffect", e => e.durationMax = 30);
        c.jumpingDustEffect = Effect<HitEffect>("JumpingDust", e => e.durationMax = 10);
        c.airJumpDustEffect = Effect<HitEffect>("AirJumpDust", e => e.durationMax = 10);
        c.mixupIndicatorEffect = Effect<HitEffect>("Mixup", e => e.durationMax = 10);
        c.burstEffect = c.burstEffectAmplified = Effect<Burst>("Burst", b =>
        {
            b.durationMax = 27;
            var hb = N(b.gameObject, "Hitbox").AddComponent<BurstHitbox>();
            (hb.damage, hb.vKnockback, hb.hKnockback, hb.knockdownLevel) = (50, 10, 5, 1);
        });
        if (c is Nora nora)
        {
            nora.fireball = Projectile<Fireball>("Fireball", 1, f => (f.animation0Duration, f.maxDuration, f.speed) = (2, 5, 10));
            nora.superFireball = Projectile<Superbeam>("Superbeam", 2, s => (s.maxDuration, s.HP) = (60, 99));
        }
        configure?.Invoke(c);
    }

    static GameObject Effect<T>(string name, Action<T> configure) where T : Component, new()
    {
        var go = new GameObject(name);
        configure(go.AddComponent<T>());
        return UnityEditor.PrefabUtility.SaveAsPrefabAsset(go, "Assets/Prefabs/" + name + ".prefab");
    }

    // A projectile: its hitboxes (tag Projectile, 100 damage, proration 0.9, hit stun 20), then its guard range.
    static GameObject Projectile<T>(string name, int hitboxes, Action<T> configure) where T : _Projectile, new()
    {
        return Effect<T>(name, p =>
        {
            p.gameObject.AddComponent<Animator>(); p.gameObject.AddComponent<Rigidbody2D>(); p.gameObject.AddComponent<SpriteRenderer>();
            p.HP = 1;
            for (int i = 0; i < hitboxes; i++)
            {
                var hb = N(p.gameObject, "Hitbox");
                hb.tag = "Projectile";
                hb.AddComponent<BoxCollider2D>();
                var h = hitboxes == 1 ? hb.AddComponent<_ProjectileHitbox>() : hb.AddComponent<SuperbeamHitbox>();
                (h.damage, h.proration, h.hitStun, h.hitStop, h.isSuper) = (100, 0.9f, 20, 5, hitboxes == 2);
            }
            var range = N(p.gameObject, "GuardRange", false);
            range.AddComponent<GuardRange>().isProjectile = true;
            range.SetActive(true);
            configure(p);
        });
    }

    /// <summary>An inactive hitbox under the fighter's hitboxes (child 3), one level deeper for a throw.</summary>
    public static T AddHitbox<T>(_Character fighter, Action<T> configure = null) where T : Hitbox, new()
    {
        var parent = fighter.transform.GetChild(3).gameObject;
        if (typeof(T) == typeof(HitboxThrow)) parent = N(parent, "Throw");
        var go = N(parent, typeof(T).Name, false);
        go.AddComponent<BoxCollider2D>();
        var hb = go.AddComponent<T>();
        configure?.Invoke(hb);
        return hb;
    }

    public static Collider2D Hurtbox(_Character fighter) => fighter.transform.GetChild(7).GetComponent<Collider2D>();

    /// <summary>Contact of a hitbox (any script with OnTriggerEnter2D) with the fighter's hurtbox.</summary>
    public static void Touch(Component hitbox, _Character fighter) => hitbox.gameObject.SendMessage("OnTriggerEnter2D", Hurtbox(fighter));
}
