/*
 * Shows a drink bottle that fills with liquid over fixed-time steps and fires an event once it is
 * full. OnShow resets per-show state, looks up the drink row named by BottleData and calls
 * SetupBottle. SetupBottle picks the material for the drink's level and loads the bottle and mask
 * sprites; its sprite callback records the sprite size and recomputes Speed. After StartFilling,
 * FixedUpdate adds Speed times SpeedFac to Value and resizes the liquid until Value reaches 1,
 * then fires BurgerDoneEvent and stops. ChangeToFinish swaps the sprite and, for golden bottles,
 * adds a fading-in glow material and a particle, which OnHide removes.
 */
using UnityEngine;
using UnityGameFramework.Runtime;
using GameFramework.Event;
using GameFramework;
using GameFramework.Resource;
using DG.Tweening;
using System.Collections;

namespace SynoMex
{
    public class Bottle : Entity
    {
        /// <summary>
        /// Sprite pixel height divided by 100, used as the full liquid height; zero until the first
        /// sprite load finishes.
        /// </summary>
        private float _maxLiquidHeight;
        private float _bottleWidth;
        private SpriteMask _bottleMask;
        private SpriteRenderer _liquid;

        /// <summary>
        /// Fill fraction. FixedUpdate treats any value of 1 or more as full and then resets it to
        /// 0; the Range attribute only limits the inspector.
        /// </summary>
        [Range(0, 1)]
        public float Value;
        private bool _running;
        /// <summary>
        /// Amount added to Value per fixed step; UpdateFillSpeed overwrites the default.
        /// </summary>
        public float Speed = 0.05f;
        /// <summary>
        /// Multiplier on Speed, set by SpeedUp and reset to 1 by SpeedNormal and OnShow.
        /// </summary>
        public int SpeedFac = 1;

        /// <summary>
        /// Marks that MatLoadSuccess replaced material slot 0, so ResetMat has a defaultMat to put
        /// back.
        /// </summary>
        private bool addedGlowMat = false;
        private float curGlowStrength;

        /// <summary>
        /// Captured only the first time a glow material is applied, so a later golden finish does
        /// not store the glow material as the default.
        /// </summary>
        private Material defaultMat;

        private GameObject goldenParticle;


        public bool IsSuper { get; set; }
        public bool IsGolden { get; set; }
        public int CustomerIndex { get; set; }
        public DRDrink Drink { get; set; }
        /// <summary>
        /// The level-up row currently applied; SetupBottle compares it by reference to skip
        /// reloading unchanged sprites.
        /// </summary>
        public DRDrinkLevelup Material { get; set; }
        public bool IsOnTray { get; set; }

        private bool _isFull = false;
        /// <summary>
        /// Set by FixedUpdate when the fill completes and cleared only in OnShow.
        /// </summary>
        public bool IsFull
        {
            get
            {
                return _isFull;
            }
        }

        public bool IsReady { get; set; }

        private int _level;

        public bool IsVip { get; set; }


        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            _bottleMask = GetComponentInChildren<SpriteMask>();
            // The liquid renderer is searched on the mask object and below it, so it is clipped by
            // the mask.
            _liquid = _bottleMask.GetComponentInChildren<SpriteRenderer>();
        }

        protected override void OnShow(object userData)
        {
            base.OnShow(userData);
            BottleData data = (BottleData)userData;
            _bottleMask.gameObject.SetActive(true);
            addedGlowMat = false;
            IsOnTray = false;
            _isFull = false;
            IsSuper = false;
            // Clearing Material forces SetupBottle to reload sprites and colour even when the
            // level matches the previous show.
            Material = null;
            IsReady = false;
            IsVip = false;
            SpeedFac = 1;

            int currentLevel = GameEntry.PersistentData.GetCurrentLevel();
            
            Drink = GameEntry.DataTable.GetDataTable<DRDrink>().GetDataRow(data.DrinkId);
            SetupBottle();
            
            PlateShownEvent plateShownEvent = ReferencePool.Acquire<PlateShownEvent>();
            GameEntry.Event.Fire(this, plateShownEvent);
        }

        /// <summary>
        /// Only does work when the level's material row differs from the applied one; changeBottle
        /// plays the "Bottle_Change" tween once the new sprite arrives.
        /// </summary>
        public void SetupBottle(bool changeBottle = false)
        {

            _level = GameEntry.PersistentData.GetDrinkLevel(Drink.Id);

            DRDrinkLevelup curMaterial = Drink.GetBottleMaterialByLevel(_level);
            if (Material != curMaterial)
            {
                Material = curMaterial;
                Color color;
                // If FluidColor does not parse, the liquid keeps its previous colour.
                if(ColorUtility.TryParseHtmlString(Material.FluidColor, out color))
                {
                    _liquid.color = color;
                }
                ItemResourceHelper.SharedInstance().LoadBottleRes(Material, (sp) =>
                 {

                     SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
                     spriteRenderer.sprite = sp;
                     if (changeBottle)
                     {
                         DOTweenAnimation tween = GetComponent<DOTweenAnimation>();
                         tween.DORestartById("Bottle_Change");
                     }
                     
                     _bottleWidth = sp.rect.size.x / 100f;
                     _maxLiquidHeight = sp.rect.size.y / 100f;
                     // The fill speed follows the making time of the level just set up.
                     UpdateFillSpeed();
                 }, false);
                // Super bottles fill in a single step in FixedUpdate, so their mask and liquid
                // stay hidden. This toggle runs only when the material changed.
                _bottleMask.gameObject.SetActive(!IsSuper);
                if (!IsSuper)
                {
                    ItemResourceHelper.SharedInstance().LoadBottleMaskRes(Material, (sp) =>
                     {
                         _bottleMask.sprite = sp;
                     });
                }
        }
           
            
          
        }

        /// <summary>
        /// Reloads the bottle sprite for the current Material; golden bottles also get the glow
        /// material via MatLoadSuccess and a particle effect.
        /// </summary>
        public void ChangeToFinish()
        {
            ItemResourceHelper.SharedInstance().LoadBottleRes(Material, (sp) =>
            {
                
                SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
                spriteRenderer.sprite = sp;

                if (IsGolden)
                {
                    GameEntry.Resource.LoadAsset("Assets/Game/Materials/BurgerBorder.mat", typeof(Material), new LoadAssetCallbacks(MatLoadSuccess));

                    GameEntry.Resource.LoadAsset(AssetUtility.GetEffectAssets("P_Burger_Perfect"), new LoadAssetCallbacks((assetName, asset, duration, userData) =>
                    {
                        // As for the material, a bottle hidden before the load finishes gets no
                        // particle; a second load replaces the first particle.
                        if (!isActiveAndEnabled)
                        {
                            return;
                        }
                        if (goldenParticle != null)
                        {
                            UnityEngine.Object.Destroy(goldenParticle);
                        }
                        GameObject go = asset as GameObject;

                        GameObject obj = Instantiate(go);
                        goldenParticle = obj;
                        // The particle is created without a parent at the bottle's position at
                        // load time, so it does not follow later moves.
                        obj.transform.position = this.transform.position;

                        ParticleSystem particle = obj.GetComponent<ParticleSystem>();
                        particle.Play();

                    }));
                }

            }, true);

        }


        /// <summary>
        /// The full check runs before the increment and does not look at _running. The step where
        /// Value crosses 1 only draws the liquid; the next step fires the event once, because Value
        /// returns to 0 and filling stops.
        /// </summary>
        private void FixedUpdate()
        {
            if (Value >= 1)
            {
                _isFull = true;
                _bottleMask.gameObject.SetActive(false);

                BurgerDoneEvent burgerDoneEvent = ReferencePool.Acquire<BurgerDoneEvent>();
                burgerDoneEvent.IsGolden = IsGolden;
                GameEntry.Event.Fire(this, burgerDoneEvent);

                Value = 0;
                StopFilling();

            }
            else
            {
                if (_running)
                {
                    if (IsSuper)
                    {
                        Value = 1;
                    }
                    else
                    {
                        // For example, Speed 0.004 with SpeedFac 2 adds 0.008 per step.
                        Value += SpeedFac == 1 ? Speed : Speed * SpeedFac;
                        
                        float liquidHeight = Value * _maxLiquidHeight;
                        Vector3 localPos = _liquid.transform.localPosition;
                        // Raising the centre by half the height keeps the lower edge in place
                        // while the height grows; for example, Value 0.5 and a maximum of 1.2 give
                        // height 0.6 at y 0.3.
                        localPos.y = liquidHeight / 2f;
                        _liquid.size = new Vector2(_bottleWidth, liquidHeight);
                        _liquid.transform.localPosition = localPos;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Ignored if the bottle was hidden before the load finished. The loaded material starts at
        /// glow 0.05 in slot 0 and is then ramped to 0.2 over 0.5 seconds.
        /// </summary>
        private void MatLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            Material mat = (Material)asset;
            curGlowStrength = 0.05f;
            mat.SetFloat("_GlowStrength", curGlowStrength);

            Material[] mats = GetComponent<Renderer>().materials;
            if(defaultMat == null)
            {
                defaultMat = mats[0];
            }
            mats[0] = mat;
            GetComponent<Renderer>().materials = mats;

            addedGlowMat = true;

            StartCoroutine(MatStrengthCo(0.5f, 0.2f));
        }

        /// <summary>
        /// SetGlowStrength writes curGlowStrength every frame, so each Lerp starts from the last
        /// value and the curve eases toward the target rather than being linear. The final lines
        /// pin the exact target.
        /// </summary>
        IEnumerator MatStrengthCo(float duration, float strength)
        {
            float time = 0;
            while(time < duration)
            {
                time += Time.deltaTime;
                float targetStrength = Mathf.Lerp(curGlowStrength, strength, time / duration);

                SetGlowStrength(targetStrength);
                yield return new WaitForEndOfFrame();
            }
            curGlowStrength = strength;
            SetGlowStrength(strength);
        }

        public void SpeedUp()
        {
            // The factor comes from BurgerUtility and applies on the next fixed step.
            SpeedFac = BurgerUtility.OperationSpeedUp();
            
        }

        public void SpeedNormal()
        {
            SpeedFac = 1;
        }

        private void SetGlowStrength(float strength)
        {
            
            curGlowStrength = strength;
            // Renderer.material addresses the renderer's first material, which is the glow
            // material placed by MatLoadSuccess.
            Material mat = GetComponent<Renderer>().material;
            if(mat != null)
            {
                mat.SetFloat("_GlowStrength", strength);
            }
        }



        /// <summary>
        /// Only restores when a glow material was swapped in during this show.
        /// </summary>
        public void ResetMat()
        {
            if (addedGlowMat)
            {
                GetComponent<Renderer>().material = defaultMat;
            }
        }

        /// <summary>
        /// Empties the liquid and stops filling so a pooled bottle reappears empty; glow and
        /// particle cleanup applies only to golden bottles.
        /// </summary>
        protected override void OnHide(object userData)
        {
            base.OnHide(userData);
            _bottleMask.gameObject.SetActive(false);
            _running = false;
            Value = 0;

            _liquid.size = new Vector2(_liquid.size.x, 0);
            _liquid.transform.localPosition = Vector3.zero;


            if (IsGolden)
            {
                ResetMat();
                if(goldenParticle != null)
                {
                    UnityEngine.Object.Destroy(goldenParticle);
                }
            }
            
        }

        public bool IsFilling()
        {
            return _running;
        }
        public void StartFilling()
        {
            _running = true;
            GuideInstance.Instance._CheckSpeedUp();
        }

        public void StopFilling()
        {
            _running = false;
        }

        public void UpdateFillSpeed(DRCustomer vipInfo = null)
        {
            // A VIP making time overrides the level's time and marks the bottle as VIP. The call
            // from SetupBottle passes null and leaves IsVip as it was.
            float sec = Drink.GetMakingTimeByDrinkLevel(_level);
            if(vipInfo != null)
            {
                sec = vipInfo.MakingTime;
                IsVip = true;
            }
            // Speed is the per-step increment of Value, which FixedUpdate adds; for example 5
            // seconds at fixed steps of 0.02 s give 0.02 / 5 = 0.004, full after 250 steps.
            Speed = Time.fixedDeltaTime / (sec);
        }

        /// <summary>
        /// IsSuper is set before SetupBottle so the mask is hidden; that only happens if the new
        /// drink's material row differs from the current one.
        /// </summary>
        public void SwitchToSuper(DRDrink drink)
        {
            IsSuper = true;
            Drink = drink;
            SetupBottle();
        }

        /// <summary>
        /// The sprite-derived width and full height; zero before the first sprite load.
        /// </summary>
        public Vector2 Size
        {
            get
            {
                return new Vector2(_bottleWidth, _maxLiquidHeight);
            }
        }

    }
}
