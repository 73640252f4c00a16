/*
 * A wafer tile that breaks when a bouncing ball hits it or when destroyBlock is called. Breaking
 * hides the block and its collider, plays an 8-frame impact effect and throws four animated debris
 * particles, which go back to the particle pool after 120 steps. Outside challenges, the block
 * also leaves its level's breakableBlocks list and may report achievements. resetForChallenge
 * restores a broken block in place.
 */
using UnityEngine;

public class BreakableBlock : Tile
{
    public Sprite[] typeSprites;
    public Sprite[] debrisSprites;
    public Sprite[] impactEffectSprites;

    public GameObject impactEffect;

    private int destroyTimer = 0;

    private GameObject[] particles;

    /// <summary>
    /// type is 1-based: type 1 uses typeSprites[0], and type 2 uses typeSprites[1].
    /// </summary>
    public void setType(int type)
    {
        GetComponent<SpriteRenderer>().sprite = typeSprites[type-1];
    }

    public void FixedUpdate()
    {
        
        // After a break, destroyTimer runs from 1 to 120. Frames 1–8 show impact sprites 0–7, and
        // after that the effect is hidden.
        if (destroyTimer > 0)
        {
            if (destroyTimer - 1 <= 7)
            {
                impactEffect.GetComponent<SpriteRenderer>().sprite = impactEffectSprites[destroyTimer - 1];
            }
            else
            {
                impactEffect.SetActive(false);
            }

            destroyTimer++;

            // Debris cycles through debrisSprites one frame per step. Entries are null when
            // addParticle returned no particle.
            for(int i = 0; i < particles.Length; i++)
            {
                if (particles[i] != null)
                {
                    particles[i].GetComponent<SpriteRenderer>().sprite =
                        debrisSprites[(destroyTimer / 1) % debrisSprites.Length];

                    if (destroyTimer == 120)
                    {
                        Particles.getSharedInstance().removeParticle(particles[i]);
                    }
                }
            }

            // At 120 the debris has been handed back, so the array is dropped and the block goes
            // idle while staying invisible.
            if (destroyTimer == 120)
            {
                particles = null;
                destroyTimer = 0;
            }
        }
    }

    public void OnCollisionEnter2D(Collision2D col)
    {
        // Only objects tagged "bouncing ball" break the block.
        if (col.gameObject.tag == "bouncing ball")
        {        
            destroyBlock();
        }
    }

    public void resetForChallenge()
    {
        // Only a broken block, one whose renderer is off, is restored; intact blocks are left as
        // they are.
        if (GetComponent<SpriteRenderer>().enabled == false)
        {
            GetComponent<SpriteRenderer>().enabled = true;
            GetComponent<BoxCollider2D>().enabled = true;
            impactEffect.SetActive(false);
            // Debris still flying goes back to the particle pool, as it would at frame 120.
            for (int i = 0; particles != null && i < particles.Length; i++)
            {
                if (particles[i] != null)
                {
                    Particles.getSharedInstance().removeParticle(particles[i]);
                }
            }
            particles = null;
            destroyTimer = 0;
        }
    }

    /// <summary>
    /// Ignored while a break is already animating. Debris starts 8 units out from the effect at its
    /// four corners and moves outward: upper pieces rise at 50–90 and lower pieces at 20–50, with
    /// left pieces at −60 to −40 in x and right pieces at 40 to 60.
    /// </summary>
    public void destroyBlock()
    {
        if (destroyTimer == 0)
        {
            GetComponent<SpriteRenderer>().enabled = false;
            GetComponent<BoxCollider2D>().enabled = false;
            destroyTimer = 1;
            impactEffect.SetActive(true);

            particles = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                if (i == 0)
                {
                    particles[i] = Particles.getSharedInstance().addParticle(
                        Particles.getSharedInstance().waferDebrisParticles, 0,
                        impactEffect.transform.position + new Vector3(-8, 8, -5), null);
                    if (particles[i] != null)
                    {
                        particles[i].GetComponent<Rigidbody2D>().velocity = new Vector2(
                            Random.Range(-60f, -40f), Random.Range(50f, 90f));
                    }
                }

                if (i == 1)
                {
                    particles[i] = Particles.getSharedInstance().addParticle(
                        Particles.getSharedInstance().waferDebrisParticles, 0,
                        impactEffect.transform.position + new Vector3(8, 8, -5), null);
                    if (particles[i] != null)
                    {
                        particles[i].GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(40f, 60f), Random.Range(50f, 90f));
                    }
                }

                if (i == 2)
                {
                    particles[i] = Particles.getSharedInstance().addParticle(
                     Particles.getSharedInstance().waferDebrisParticles, 0,
                     impactEffect.transform.position + new Vector3(8, -8, -5), null);
                    if (particles[i] != null)
                    {
                        particles[i].GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(40f, 60f), Random.Range(20f, 50f));
                    }
                }

                if (i == 3)
                {
                    particles[i] = Particles.getSharedInstance().addParticle(
                        Particles.getSharedInstance().waferDebrisParticles, 0,
                        impactEffect.transform.position + new Vector3(-8, -8, -5), null);
                    if (particles[i] != null)
                    {
                        particles[i].GetComponent<Rigidbody2D>().velocity = new Vector2(
                            Random.Range(-60f, -40f), Random.Range(20f, 50f));
                    }
                }
            }

            // Outside challenges the block is removed from its level's list, so BossCake no longer
            // counts it as covering a heart; in a challenge it stays listed.
            if (!GameController.inChallenge)
            {
                transform.parent.GetComponent<Level>().breakableBlocks.Remove(this);

                //achievement
                if (GameController.currentLevelIndex == 41 && transform.parent.GetComponent<Level>().breakableBlocks.Count == 0)
                {
                    Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_DESTROY_ALL_WAFER_IN_SPECIFIC_LEVEL);
                }
                // On level 49, clearing every block earns the achievement only if the boss never
                // destroyed cream there.
                if (GameController.currentLevelIndex == 49 && transform.parent.GetComponent<Level>().breakableBlocks.Count == 0
                    && !GameController.instance.bossHasDestroyedAnyCream)
                {
                    Achievements.report(Achievements.ACHIEVEMENTS.SS_DD_THOROUGH_JOB);
                }
            }

            // Shake and sound only play when the block belongs to the currently active level.
            if (transform.parent.GetComponent<Level>() == GameController.getCurrentLevel())
            {
                GameController.instance.screenShake(2, 2);
                SoundManager.getInstance().playSound("wafer break", 0.8f, false);
            }
        }
    }
}
