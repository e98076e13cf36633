/*
 * Applies a hit to the target and, for non-melee weapons, draws a beam and a hit effect. The beam
 * is a pooled particle effect placed at the midpoint between the character's attack trigger point
 * and the centre of the target's touch rect. It is rotated to the line between those points and
 * sized to their distance. Nothing happens when pAttackTactics is null.
 */
namespace IdleDefense {
    using UnityEngine;
    using ralderix;

    public class A3AttackController : AttackController {

        public ParticleSystem bulletFx;
        public ParticleSystem hitFx;

        public override void releaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics) {
            if (pAttackTactics != null) {
                var weapon = pAttackTactics.weapon;
                var target = pAttackTactics.target;

                target.getHit(pInfo, false);

                if (!weapon.isMelee()) {
                    var poolsMgr = getCharacter().getGameManager().getPoolsManager();
                    var fx = poolsMgr.obtainHitFx(bulletFx.transform);

                    if (fx != null) {
                        var startCoord = getCharacter().getAttackTriggerPoint();
                        var destCoord = (Vector3)target.getTouchRect().center;

                        // For a start of (0,0) and a destination of (3,4), the beam sits at
                        // (1.5,2).
                        fx.show((startCoord + destCoord) * .5f, target.getCurrentZOrder() + 1);

                        var particleSys = fx.getParticleSystem();
                        if (particleSys) {
                            var psMain = particleSys.main;

                            // The angle is negated for startRotation so the particle lines up with
                            // the start-to-target direction.
                            var angle = MathUtils.atanRad(destCoord.y - startCoord.y, destCoord.x - startCoord.x);
                            var startRot = psMain.startRotation;
							startRot.constant = -angle;
							psMain.startRotation = startRot;

							var startSize = psMain.startSize;
							// Size is the distance plus 0.6, so the example above gives 5.6.
							startSize.constant = MathUtils.distance(destCoord, startCoord) + .6f;
							psMain.startSize = startSize.constant;
                        }
                    }

                    var hitFx = poolsMgr.obtainHitFx(this.hitFx.transform);

                    if (hitFx != null) {
                        hitFx.show(target.getTouchRect().center, target.getCurrentZOrder() + 1);
                    }
                }
            }
        }
    }
}
