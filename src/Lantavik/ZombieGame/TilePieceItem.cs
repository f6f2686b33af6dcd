/*
 * Drives one game piece on the board. Initialize links it to its TileManager, a tile and settings,
 * plays spawn tweens and sounds, and reports it as spawned. MoveToTile detaches it, reserves the
 * destination, then finishes at once or starts a coroutine that eases it toward the destination
 * each frame until within snap distance, when CompleteMoveToTile attaches it and tells the
 * manager. A looping coroutine polls coins and upgrade mode to set the animator's upgrade flags.
 * DestroyPieceItemAnimation only shrinks the piece; DestroyPieceItem unregisters it and destroys
 * it. Each sprite animation call is repeated on a second, shadow set of references.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Lantavik.ZombieGame
{
    public class TilePieceItem : MonoBehaviour
    {
        [Header("References ---------")]
        public SpriteRenderer spriteRenderer;
        public Animation2DManager spriteAnimationManager;
        public Animation2D spriteAnimation;
        public Animation2D spriteEndMoveAnimation;
        
        public Transform floorTransform;
        public SpriteRenderer floorSprite;

        public Transform avatarTransform;
        public SpriteRenderer avatarSprite;
        
        public ParticleSystem smokeParticles;
        public ParticleSystem smokeParticles2;
        public TMPro.TextMeshPro pointsTMPro;
        
        [Header("References Shadow ---------")]
        public SpriteRenderer spriteRenderer2;
        public Animation2DManager spriteAnimationManager2;
        public Animation2D spriteAnimation2;
        public Animation2D spriteEndMoveAnimation2;

        [Header("Settings (do not set) ---------")]
        public TilePieceItemScriptableObject settings;

        [Header("Settings  ---------")]
        public float movingToTileSpeed = 7;
        public float movingToTileSnapDistance = 0.01f;

        [Header("Do not set --------")]
        public bool isMoving = false;
        public TileItem movingToTile;
        public float movingToTileRemainingTime;
        public TileItem currentTile;
        /// <summary>
        /// True when spawned as an upgrade, which adds the upgrade sound, a shake and smoke in
        /// Initialize.
        /// </summary>
        public bool isUpgrade;
        public bool isBeingDestroyed;
        /// <summary>
        /// Set by the polling coroutine when coins cover settings.upgradeRequiredCoins and that
        /// cost is above zero.
        /// </summary>
        public bool upgradeAvailable;
        
        public Animator animator;

        /// <summary>
        /// Becomes true only when Initialize gets settings and a tile; until then MoveToTile, the
        /// upgrade polling and the OnEnable replay do nothing.
        /// </summary>
        bool initialized = false;
        TileManager tileManager;
        /// <summary>
        /// Per-move flag from MoveToTile that triples the strategy's move speed in the move
        /// coroutine.
        /// </summary>
        bool speedUpMode = false;
        bool playMergedBy = false;
        bool playMergedTo = false;
        public string soundUpgrade = string.Empty;
        public string soundSpawn = string.Empty;
        private void Awake()
        {
            // The points label stays hidden until PlayPoints; the upgrade polling coroutine starts
            // here, by name, and loops for the object's lifetime.
            pointsTMPro.gameObject.SetActive(false);
            animator = GetComponent<Animator>();
            StartCoroutine("CheckUpgradeAvailableCoroutine");
        }

        IEnumerator CheckUpgradeAvailableCoroutine()
        {
            while (true)
            {
                // Polls every 0.25 s of real time, so it keeps running when time scale is 0.
                if (initialized)
                {
                    if (tileManager.gameManager.gamePlayerPrefs.playerCoins >= settings.upgradeRequiredCoins && settings.upgradeRequiredCoins > 0)
                    {
                        upgradeAvailable = true;
                    } 
                    else
                    {
                        upgradeAvailable = false;
                    }
                    
                    // The animator shows an available upgrade only while the strategy is in
                    // upgrade mode.
                    bool animatorUpgradeAvailable = upgradeAvailable && tileManager.gamePlayStrategy.inUpgradeMode;
                            
                    animator.SetBool("upgradeMode", tileManager.gamePlayStrategy.inUpgradeMode);
                    // When the flag is about to turn on, it waits 0, 0.1, 0.2, 0.3 or 0.4 s
                    // (integer Range(0, 5) excludes 5), so pieces that switch together start their
                    // animation at staggered times.
                    if (!animator.GetBool("upgradeAvailable") && animatorUpgradeAvailable)
                    {
                        yield return new WaitForSecondsRealtime(Random.Range(0, 5) * 0.1f);
                    }
                    animator.SetBool("upgradeAvailable", upgradeAvailable && animatorUpgradeAvailable);
                    
                }
                yield return new WaitForSecondsRealtime(0.25f);
            }
        }

        public void DestroyPieceItemAnimation()
        {
            // Guarded so repeated calls don't restart the tweens; it only animates, and the object
            // stays until DestroyPieceItem.
            if (!isBeingDestroyed) {
                isBeingDestroyed = true;
                floorTransform.DOScale(0, 0.5f).SetEase(Ease.InSine);
                avatarTransform.DOScale(0, 0.5f).SetEase(Ease.InSine);
                // The x offset lands between -0.1 and 0.1, and the InElastic ease shakes before
                // arriving.
                avatarTransform.DOLocalMoveX(Random.Range(0.1f, -0.1f), 0.5f).SetEase(Ease.InElastic);
                PlayParticles();
            }
        }

        public void DestroyPieceItem()
        {
            // Releases the tile and tells the manager the piece is no longer moving and has been
            // destroyed, before the GameObject is destroyed.
            if (currentTile != null)
            {
                currentTile.UnsetPieceItem();
            }
            tileManager.UnsetMovingPieceItem(this);
            tileManager.PieceItemDestroyed(this);
            Destroy(this.gameObject);
        }
        
        public void Initialize(TileManager tileManager, TileItem currentTile, TilePieceItemScriptableObject tilePieceItemScriptableObject, bool isUpgrade = false)
        {
            // set
            movingToTile = null;
            isMoving = false;
            this.tileManager = tileManager;
            settings = tilePieceItemScriptableObject;
            this.isUpgrade = isUpgrade;
            // The floor sprite is picked at random from the current scenery each time a piece is
            // initialized.
            floorSprite.sprite = tileManager.gamePlayStrategy.gamePlayManager.currentScenery.GetRandomTileSprite();

            if (settings != null)
            {
                // Sprites are cleared and frame lists replaced from settings, so the main and
                // shadow animations both show this piece type; null references are skipped.
                if (spriteRenderer != null )
                {
                    spriteRenderer.sprite = null;
                }
                if (spriteRenderer2 != null )
                {
                    spriteRenderer2.sprite = null;
                }
                if (spriteAnimation != null )
                {
                    spriteAnimation.frames = settings.sprites;
                }
                if (spriteAnimation2 != null )
                {
                    spriteAnimation2.frames = settings.sprites;
                }

                if (spriteEndMoveAnimation != null )
                {
                    spriteEndMoveAnimation.frames = settings.spritesEndMove;
                }
                if (spriteEndMoveAnimation2 != null )
                {
                    spriteEndMoveAnimation2.frames = settings.spritesEndMove;
                }

                // Without a tile the piece stays uninitialized and is never reported as spawned;
                // the spawn tweens and sounds below still run.
                if (currentTile != null)
                {
                    SetTile(currentTile);
                    Play();
                    initialized = true;
                    tileManager.PieceItemSpawned(this);
                } 
                else
                {
                    tileManager.gameManager.DebugLog("Unable to Initialize the TilePieceItem. No tile provided.");
                }
            }
            
            // From() makes these tweens start at scale 0 and local y -0.2 and end at the current
            // values, so the floor grows and rises into place over 0.25 s.
            floorTransform.DOScale(0f, 0.25f).From().SetEase(Ease.OutSine);
            floorTransform.DOLocalMoveY(-0.2f, 0.25f).From().SetEase(Ease.OutSine);
            
             // Sounds play only when a clip name is set and the strategy allows spawn sounds; an
             // upgrade plays the spawn sound and then the upgrade sound.
             if (soundSpawn.Length > 0 && tileManager.gamePlayStrategy.playSpawnSound)
             {
                 tileManager.gamePlayStrategy.gameManager.audioManager.PlaySoundOneShot(soundSpawn);
             }
                if (isUpgrade)
                {
                    if (soundUpgrade.Length > 0 && tileManager.gamePlayStrategy.playSpawnSound)
                    {
                        tileManager.gamePlayStrategy.gameManager.audioManager.PlaySoundOneShot(soundUpgrade);
                    }

                    avatarTransform.DOLocalMoveX(Random.Range(.1f, -.1f), 0.5f).From().SetEase(Ease.OutElastic);
                    
                    PlayParticles();
                }
        }

        public void PlayPoints(int points, UnityAction onComplete = null)
        {
            pointsTMPro.text = "+" + points;
            pointsTMPro.gameObject.SetActive(true);
            // The label's colour is back at alpha 1, since DOFade below fades it to 0 each time;
            // the face colour comes from settings.
            Color c = pointsTMPro.color;
            c.a = 1f;
            pointsTMPro.color = c;
            pointsTMPro.faceColor = settings.pointsFaceColor;
            // The punch lasts 0.2 s and the fade and drop 1 s, each scaled by
            // settings.timeMultiplier; a multiplier of 0.5 gives 0.1 s, then 0.5 s. The label
            // hides and onComplete runs only when the move tween ends.
            pointsTMPro.transform.DOPunchScale(Vector3.one, 0.2f * settings.timeMultiplier, 1, 2).OnComplete(() =>
            {
                pointsTMPro.DOFade(0f, 1f * settings.timeMultiplier).SetEase(Ease.OutSine);
                pointsTMPro.gameObject.transform.DOLocalMoveY(-0.3f , 1f * settings.timeMultiplier).SetEase(Ease.OutSine).OnComplete(() =>
                {
                    pointsTMPro.gameObject.SetActive(false);
                    if (onComplete != null)
                    {
                        onComplete.Invoke();
                    }
                });
            });
        }

        private void PlayParticles()
        {
            // The primary smoke colour is picked at random between the settings colour and black;
            // the second system takes the secondary colour as it is.
            ParticleSystem.MinMaxGradient particleColor = new ParticleSystem.MinMaxGradient(settings.smokeParticlesPrimaryColor, Color.black );
            particleColor.mode = ParticleSystemGradientMode.TwoColors;
            
            
            var main = smokeParticles.main;
            main.startColor = particleColor;
            smokeParticles.Play();
            var main2 = smokeParticles2.main;
            main2.startColor = settings.smokeParticlesSecondaryColor;
            smokeParticles2.Play();
        }

        public void PlayFX()
        {
            if (settings.allowFX)
            {
                animator.SetTrigger("FX");
            }
        }

        public void PlaySound()
        {
            if (settings.allowFX)
            {
            }
        }

        public void MoveToTile(TileItem destinationTile, bool instant = false, bool speedUpMode = false)
        {
            // Ignored before initialization, when currentTile may not be set.
            if (!initialized)
                return;
            this.speedUpMode = speedUpMode;
            
            // The old tile is cleared, the destination is reserved as a future holder and the
            // manager marks the piece as moving, all before any motion starts.
            movingToTile = destinationTile;
            isMoving = true;
            currentTile.UnsetPieceItem();
            movingToTile.SetFuturePieceItem(this);
            tileManager.SetMovingPieceItem(this);
            
            // The start of a move plays the clip named "endMove".
            PlayStartMove();

            if (instant)
            {
                CompleteMoveToTile();
            } else
            {            
                // Stopping first keeps only one move coroutine running when a piece is redirected
                // mid-move.
                StopCoroutine("MoveToTileCoroutine");
                StartCoroutine("MoveToTileCoroutine"); 
            }
        }

       
        public void CompleteMoveToTile()
        {
            // Does nothing when no move is pending, so repeated calls have no effect.
            if (movingToTile)
            {
                // The manager is notified before the piece is attached to the destination and
                // removed from the moving list.
                tileManager.OnMoveTilePieceItemComplete(this, movingToTile);
                SetTile(movingToTile);
                tileManager.UnsetMovingPieceItem(this);
                movingToTile = null;
                isMoving = false;
                PlayEndMove();
            }
        }

        void SetTile(TileItem destinationTile)
        {
            // Stops any running move coroutine, so placing a piece directly also ends a move in
            // progress.
            StopCoroutine("MoveToTileCoroutine");
            
            currentTile = destinationTile;
            currentTile.SetPieceItem(this);
        }

        private IEnumerator MoveToTileCoroutine()
        {
            if (movingToTile != null)
            {   
                while (true)
                {
                    // Each frame covers a fraction of the remaining distance: speed 7, strategy
                    // speed 1 and deltaTime 0.016 give 0.112, so about 11% of the gap per frame,
                    // or three times that in speed-up mode; Lerp clamps factors above 1 to a full
                    // jump.
                    float lerpFactor = Time.deltaTime * (movingToTileSpeed * (speedUpMode ? 3 * tileManager.gamePlayStrategy.GetTileMoveSpeed() : tileManager.gamePlayStrategy.GetTileMoveSpeed()));
                    
                    Vector2 newPosXY = Vector2.Lerp(new Vector2(transform.position.x, transform.position.y), new Vector2(movingToTile.transform.position.x, movingToTile.transform.position.y), lerpFactor);
                    float newPosZ = Mathf.Lerp(transform.position.z, movingToTile.transform.position.z, lerpFactor);
                    // Distance is measured on x and y before this frame's step, so the move
                    // completes on the frame after the piece comes within
                    // movingToTileSnapDistance; z is eased but not checked.
                    float distanceToTile = DistanceToTile(movingToTile);
                    transform.position = new Vector3(newPosXY.x, newPosXY.y, newPosZ);
                    
                    // The manager receives the remaining distance every frame, before any
                    // completion.
                    tileManager.OnMoveTilePieceItemUpdate(this, movingToTile, distanceToTile);
                    if (distanceToTile <= movingToTileSnapDistance)
                    {
                        CompleteMoveToTile();
                        break;
                    }

                    // Waits one frame.
                    yield return 0;
                }
            }
            
            yield    return null;
        }

        public void PlayMergedBy()
        {
            if (!playMergedBy)
            {
                // Shrinks the piece to zero over 0.25 s, once; later calls are ignored.
                transform.DOScale(Vector3.zero, 0.25f);
                playMergedBy = true;
            }
        }

        public void PlayMergedTo()
        {
            if (!playMergedTo)
            {
                // Only records the flag; no animation plays here.
                playMergedTo = true;
            }
        }
        
        // Gets distance to destination tile
        float DistanceToTile(TileItem destinationTile)
        {
            // Distance in the x–y plane only; Vector2.Distance is never negative.
            return Mathf.Abs( Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(destinationTile.transform.position.x, destinationTile.transform.position.y)));
        }
        
        public void OnEnable()
        {
            // Replays the main animation when a piece is re-enabled after initialization.
            if (initialized)
            {
                Play();
            }
        }
        
        public void Play()
        {
            // Each clip plays only when its references exist, the piece has a tile and the
            // animation object is active in the hierarchy; the shadow set is checked on its own.
            if (spriteAnimation != null && spriteAnimationManager != null && currentTile != null && spriteAnimation.gameObject.activeInHierarchy)
            {
                spriteAnimationManager.Play("main", false, false, true);
            }
            if (spriteAnimation2 != null && spriteAnimationManager2 != null && currentTile != null && spriteAnimation2.gameObject.activeInHierarchy)
            {
                spriteAnimationManager2.Play("main", false, false, true);
            }
        }
        
        public void PlayReversed()
        {
            // Same guards as Play; only the second argument passed to the manager's Play changes,
            // to true.
            if (spriteAnimation != null && spriteAnimationManager != null && currentTile != null && spriteAnimation.gameObject.activeInHierarchy)
            {
                spriteAnimationManager.Play("main", true, false, true);
            }
            if (spriteAnimation2 != null && spriteAnimationManager2 != null && currentTile != null && spriteAnimation2.gameObject.activeInHierarchy)
            {
                spriteAnimationManager2.Play("main", true, false, true);
            }
        }

        public void PlayStartMove()
        {
            if (spriteAnimation != null && spriteAnimationManager != null && currentTile != null && spriteAnimation.gameObject.activeInHierarchy)
            {
                spriteAnimationManager.Play("endMove", false, false, true);
            }
            if (spriteAnimation2 != null && spriteAnimationManager2 != null && currentTile != null && spriteAnimation2.gameObject.activeInHierarchy)
            {
                spriteAnimationManager2.Play("endMove", false, false, true);
            }
        }

        public void PlayEndMove()
        {
        }
    }
}
