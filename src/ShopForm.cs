/*
 * Runs the shop screen. OnOpen reads persistent player data and data tables to fill prices, counts
 * and owned flags, attaches button listeners, and subscribes to purchase, restore and burger-out
 * events. Real-money items only start a store purchase through manager.BuyProduct; their rewards
 * are granted later in OnBoughtEvent when a ProductBoughtArgs arrives. Diamond-priced items (coin
 * packs, super burger level, VIP level, earning boosts) are charged at once through AddDiamond,
 * which saves the new total, animates the label and fires DiamondChanged. The free-diamond reward
 * comes back through AdEvent, after which OnUpdate drives the cooldown countdown; OnClose rewinds
 * tweens, destroys effect instances and removes the three event handlers.
 */
namespace SynoMex
{
    using System;
    using GameFramework.UI;
    using System.Collections;
	using System.Collections.Generic;
	using UnityEngine.UI;
	using UnityEngine;
	using UnityEngine.Events;
	using GameFramework;
	using GameFramework.Event;
	using GameFramework.DataTable;
	using DG.Tweening;
	using GameFramework.Resource;
	using UnityEngine.SceneManagement;
	using System.Linq;

	public class ShopForm : IPxLayout, IAdSource
	{
		/// <summary>
		/// SDK component fetched in OnOpen from Global.SDKManager; it is used for store purchases,
		/// restores, reward videos and analytics. Its public analytics fields (IAPTry, DiamondTry,
		/// DiamondSuccess and others) are filled just before each matching SendEvent call.
		/// </summary>
		private HBSDKManager manager;

		[SerializeField]
		private Text CoinText;

		[SerializeField]
		private Text DiamondText;

		[SerializeField]
		private Text LevelText;

		[SerializeField]
		private Button CloseButton;

		[SerializeField]
		private Text NPGiftDiamondText;

		[SerializeField]
		private Button NPGiftButton;

		[SerializeField]
		private Image PlusStaticImage;
		[SerializeField]
		private Image NoAdStaticImage;

		[SerializeField]
		private Button NoAdButton;

		[SerializeField]
		private Text NoAdPriceText;

		[SerializeField]
		private Text NPGiftPriceText;

		[SerializeField]
		private Button FreeDiamondButton;
		[SerializeField]
		private Image FreeDiamondPanel;
		[SerializeField]
		private GameObject CDPanel;
		[SerializeField]
		private Text CDText;
		/// <summary>
		/// Local time of the last free-diamond claim, or DateTime.MinValue when none was ever
		/// recorded; OnUpdate uses it to choose between the cooldown view and the available view.
		/// </summary>
		private DateTime freeDiamondTime;
		/// <summary>
		/// Free-diamond cooldown in seconds, derived from a table value in hours: a value of 4
		/// gives 4 * 60 * 60 = 14400.
		/// </summary>
		private int cdTime;
		/// <summary>
		/// Remaining cooldown kept as an offset from 2000-01-01 midnight, so formatting it with
		/// "HH:mm:ss" prints the time left; for example 3725 seconds left prints 01:02:05.
		/// </summary>
		private DateTime CounterDownTime;

		[SerializeField]
		private Button DiamondButton1;
		[SerializeField]
		private Text DiamondCountText1;
		[SerializeField]
		private Text DiamondPriceText1;

		[SerializeField]
		private Button DiamondButton2;
		[SerializeField]
		private Text DiamondCountText2;
		[SerializeField]
		private Text DiamondPriceText2;

		[SerializeField]
		private Button DiamondButton3;
		[SerializeField]
		private Text DiamondCountText3;
		[SerializeField]
		private Text DiamondPriceText3;

		[SerializeField]
		private Button DiamondButton4;
		[SerializeField]
		private Text DiamondCountText4;
		[SerializeField]
		private Text DiamondPriceText4;

		[SerializeField]
		private Button LobbyButton;

		[SerializeField]
		private Button DutyButton;

		[SerializeField]
		private Text LobbyPriceText;
		[SerializeField]
		private Text DutyPriceText;
		[SerializeField]
		private Text LobbyMultipleText;
		[SerializeField]
		private Text DutyMultipleText;

		[SerializeField]
		private Button EarningButton1;
		[SerializeField]
		private Text EarningTimeText1;
		[SerializeField]
		private Text EarningFacText1;
		[SerializeField]
		private Text EarningCostText1;
		[SerializeField]
		private Text OperatingText1;
		[SerializeField]
		private Image ImgDisableMask1;

		[SerializeField]
		private Button EarningButton2;
		[SerializeField]
		private Text EarningTimeText2;
		[SerializeField]
		private Text EarningFacText2;
		[SerializeField]
		private Text EarningCostText2;
		[SerializeField]
		private Text OperatingText2;
		[SerializeField]
		private Image ImgDisableMask2;

		[SerializeField]
		private Button EarningButton3;
		[SerializeField]
		private Text EarningTimeText3;
		[SerializeField]
		private Text EarningFacText3;
		[SerializeField]
		private Text EarningCostText3;
		[SerializeField]
		private Text OperatingText3;
		[SerializeField]
		private Image ImgDisableMask3;

		[SerializeField]
		private Button EarningButton4;
		[SerializeField]
		private Text EarningTimeText4;
		[SerializeField]
		private Text EarningFacText4;
		[SerializeField]
		private Text EarningCostText4;
		[SerializeField]
		private Text OperatingText4;
		[SerializeField]
		private Image ImgDisableMask4;

		[SerializeField]
		private Button SuperBurgerButton;
		[SerializeField]
		private Text SuperBurgerLevelLower;
		[SerializeField]
		private Text SuperBurgerLevelHigher;
		[SerializeField]
		private Text SuperBurgerPrice;
		[SerializeField]
		private Image ImgMaxPanel;
		[SerializeField]
		private Image ImgSuperBurgerArrow;

		[SerializeField]
		private Button VipLevelButton;
		[SerializeField]
		private Text VipLowerText;
		[SerializeField]
		private Text VipHigherText;
		[SerializeField]
		private Text VipPriceText;
		[SerializeField]
		private Image ImgVipMaxPanel;
		[SerializeField]
		private Image ImgVipArrow;

		[SerializeField]
		private Button LowCoinButton;
		[SerializeField]
		private Text LowCoinText;
		[SerializeField]
		private Text LowCoinPriceText;
		[SerializeField]
		private Button HighCoinButton;
		[SerializeField]
		private Text HighCoinText;
		[SerializeField]
		private Text HighCoinPriceText;
		/// <summary>
		/// Coin amounts granted by the low and high coin packs for the current player level;
		/// written by UpdateCoinPanel and read by the coin button listeners.
		/// </summary>
		private BigInteger lowCoinRate;
		private BigInteger highCoinRate;
		/// <summary>
		/// Handles of the running label count-up coroutines, kept so that a new change can stop the
		/// previous animation before starting its own.
		/// </summary>
		private Coroutine coinCoroutine;
		private Coroutine diamondCoroutine;

		[SerializeField]
		private ScrollRect SelectedPanel;
		[SerializeField]
		private ScrollRect ShopPanel;
		[SerializeField]
		private Button SelectedButton;
		[SerializeField]
		private Button ShopButton;
		[SerializeField]
		private Image ImgNewGiftPossess;
		[SerializeField]
		private Image ImgLobbyPossess;
		[SerializeField]
		private Image ImgDutyPossess;

		[SerializeField]
		private Image ImgDiamondFree1;
		[SerializeField]
		private Image ImgDiamondFree2;
		[SerializeField]
		private Image ImgDiamondFree3;
		[SerializeField]
		private Image ImgDiamondFree4;

		[SerializeField]
		private Text DiamondFreeText1;
		[SerializeField]
		private Text DiamondFreeText2;
		[SerializeField]
		private Text DiamondFreeText3;
		[SerializeField]
		private Text DiamondFreeText4;
		[SerializeField]
		private Text NewPlayerText;

		[SerializeField]
		private Button RestoreButton;
		[SerializeField]
		private GameObject PanelSwitch;

		/// <summary>
		/// Pools of three particle effect instances each, filled only when the asynchronous asset
		/// loads in OnOpen finish; until then the entries are null, and the Pick methods skip them.
		/// </summary>
		private GameObject[] coinEffects;
		private GameObject[] diamondEffects;

		protected override void OnInit(object userData)
		{
			base.OnInit(userData);
		}

		/// <summary>
		/// Runs on every opening of the form, so every listener is attached after
		/// RemoveAllListeners; without that, each reopening would stack another copy of every
		/// handler on the same buttons.
		/// </summary>
		protected override void OnOpen(object userData)
		{
			base.OnOpen(userData);

			// Fresh arrays on each opening; effects keeps a reference to this opening's coin array
			// so that the load callbacks below can tell whether they still belong to it.
			coinEffects = new GameObject[3];
			diamondEffects = new GameObject[3];
			var effects = coinEffects;

			var levelFormat = LocalizeFormatHelper.GetLocalizedString("Level_Level");
			LevelText.text = LocalizeFormatHelper.FormatValue(levelFormat, GameEntry.PersistentData.GetPlayerLevel());
			CoinText.text = GameEntry.PersistentData.GetCoinCount().CustomString();
			DiamondText.text = string.Format("{0}", GameEntry.PersistentData.GetDiamondCount());

			CloseButton.onClick.RemoveAllListeners();
			CloseButton.onClick.AddListener(() =>
			{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
				Close();
			});

			// Listeners below use manager only when clicked, but it must be set before any click
			// or purchase event can arrive.
			manager = Global.SDKManager.GetComponent<HBSDKManager>();

			// Paired with the Unsubscribe calls in OnClose; the burger-out subscription is made
			// further down.
			GameEntry.Event.Subscribe(ProductBoughtArgs.EventId, OnBoughtEvent);
			GameEntry.Event.Subscribe(ProductRestoreArgs.EventId, OnProductRestore);

			NPGiftButton.onClick.RemoveAllListeners();
			NPGiftButton.onClick.AddListener(() =>
			{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);

				// The new-player gift can be bought only once. If ads are already removed, the
				// diamond-only gift freshgift.2 is offered; otherwise freshgift.1, which
				// OnBoughtEvent also treats as removing ads. Nothing is granted here.
				var flag = GameEntry.PersistentData.GetNewPlayerGiftFlag();
				if (!flag)
				{
					var noAd = GameEntry.PersistentData.NoAdFlag();
					if (noAd)
					{
						manager.BuyProduct("burger.tapper.freshgift.2");

						manager.IAPTry.goods = "newDiamondGift";
						manager.SendEvent(SDKStatisticsEventType.IAPTry);
					}
					else
					{
						manager.BuyProduct("burger.tapper.freshgift.1");
						
						manager.IAPTry.goods = "newGift";
						manager.SendEvent(SDKStatisticsEventType.IAPTry);
					}
				}
			});

			NoAdButton.onClick.RemoveAllListeners();
			NoAdButton.onClick.AddListener(() =>
			{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);

				// The ad-removal product freshgift.3 can be bought only while neither the gift nor
				// ad removal is owned; UpdateNewPlayerUI also hides this button in those cases.
				var flag = GameEntry.PersistentData.GetNewPlayerGiftFlag();
				var noAd = GameEntry.PersistentData.NoAdFlag();
				if (!flag && !noAd)
				{
					manager.BuyProduct("burger.tapper.freshgift.3");
				
					manager.IAPTry.goods = "NoAD";
					manager.SendEvent(SDKStatisticsEventType.IAPTry);
				}
			});

			UpdateNewPlayerUI();

			// The cooldown defaults to 4 hours when the parameter row is missing; a present but
			// non-integer value makes int.Parse throw.
			var data = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Shop_FreeDiamonds_ColdTime");
			cdTime = 4 * 60 * 60;
			if (data != null)
			{
				cdTime = int.Parse(data.Value) * 60 * 60;
			}

			freeDiamondTime = GameEntry.PersistentData.GetFreeDiamondTime();
			// Rebuilds the countdown when the form reopens during a cooldown. Example: cdTime
			// 14400, claim made 3600 seconds ago, counter set to the base date plus 10800 seconds,
			// shown as 03:00:00. Once the cooldown has passed, the counter is left alone and
			// OnUpdate shows the reward as available.
			if (freeDiamondTime != System.DateTime.MinValue)
			{
				var sinceClaim = System.DateTime.Now - freeDiamondTime;
				var secondsSinceClaim = (int)sinceClaim.TotalSeconds;

				if (secondsSinceClaim <= cdTime)
				{
					CounterDownTime = new System.DateTime(2000, 1, 1);
					CounterDownTime = CounterDownTime.AddSeconds(cdTime - secondsSinceClaim);
				}
			}

			// The true argument also finds inactive children, because the panel may be hidden at
			// this point.
			var quantity = FreeDiamondPanel.GetComponentInChildren<Text>(true);
			data = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Shop_FreeDiamonds_Quantity");
			if (data != null)
			{
				quantity.text = data.Value;

				CDPanel.GetComponentInChildren<Text>().text = data.Value;
			}

			// Also resets the persisted daily claim count when the last claim was on an earlier
			// date.
			UpdateFreeDiamondPanel();

			FreeDiamondButton.onClick.RemoveAllListeners();
			FreeDiamondButton.onClick.AddListener(() =>
			{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
				// The form passes itself as the IAdSource, so the video result arrives in AdEvent.
				manager.ShowRewardVideo(this, AdType.FreeDiamond);
			});

			DiamondButton1.onClick.RemoveAllListeners();
			DiamondButton2.onClick.RemoveAllListeners();
			DiamondButton3.onClick.RemoveAllListeners();
			DiamondButton4.onClick.RemoveAllListeners();

			// Marks packs whose purchase limit is reached as sold out before the listeners are
			// attached.
			UpdateDiamondStatus();

			DiamondButton1.onClick.AddListener(() =>
			{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
				DiamondButtonClicked(1);
			});
			DiamondButton2.onClick.AddListener(() =>
			{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
				DiamondButtonClicked(2);
			});
			DiamondButton3.onClick.AddListener(() =>
			{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
				DiamondButtonClicked(3);
			});
			DiamondButton4.onClick.AddListener(() =>
			{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
				DiamondButtonClicked(4);
			});

			var diamonds = GameEntry.DataTable.GetDataTable<DRDiamond>().GetAllDataRows();
			// Labels are filled only when the table holds exactly four rows, mapped to the four
			// buttons by row order. A Free value of 0 hides that pack's bonus badge.
			if (diamonds.Length == 4)
			{
				DiamondCountText1.text = string.Format("{0}", diamonds[0].Base);
				DiamondCountText2.text = string.Format("{0}", diamonds[1].Base);
				DiamondCountText3.text = string.Format("{0}", diamonds[2].Base);
				DiamondCountText4.text = string.Format("{0}", diamonds[3].Base);

				if (diamonds[0].Free == 0)
				{
					ImgDiamondFree1.gameObject.SetActive(false);
				}
				else
				{
					ImgDiamondFree1.gameObject.SetActive(true);
					DiamondFreeText1.text = string.Format("{0}", diamonds[0].Free);
				}

				if (diamonds[1].Free == 0)
				{
					ImgDiamondFree2.gameObject.SetActive(false);
				}
				else
				{
					ImgDiamondFree2.gameObject.SetActive(true);
					DiamondFreeText2.text = string.Format("{0}", diamonds[1].Free);
				}

				if (diamonds[2].Free == 0)
				{
					ImgDiamondFree3.gameObject.SetActive(false);
				}
				else
				{
					ImgDiamondFree3.gameObject.SetActive(true);
					DiamondFreeText3.text = string.Format("{0}", diamonds[2].Free);
				}

				if (diamonds[3].Free == 0)
				{
					ImgDiamondFree4.gameObject.SetActive(false);
				}
				else
				{
					ImgDiamondFree4.gameObject.SetActive(true);
					DiamondFreeText4.text = string.Format("{0}", diamonds[3].Free);
				}
			}

			// A missing product row shows $0.00; "F2" gives two decimals, so a price of 0.99 shows
			// as "$0.99".
			var data2 = GameEntry.DataTable.GetDataTable<DRIAP>().GetDataRow(p => p.ProductId == "burger.tapper.diamond.1");
			DiamondPriceText1.text = string.Format("${0:F2}", data2 != null ? data2.Price : 0f);

			data2 = GameEntry.DataTable.GetDataTable<DRIAP>().GetDataRow(p => p.ProductId == "burger.tapper.diamond.2");
			DiamondPriceText2.text = string.Format("${0:F2}", data2 != null ? data2.Price : 0f);

			data2 = GameEntry.DataTable.GetDataTable<DRIAP>().GetDataRow(p => p.ProductId == "burger.tapper.diamond.3");
			DiamondPriceText3.text = string.Format("${0:F2}", data2 != null ? data2.Price : 0f);

			data2 = GameEntry.DataTable.GetDataTable<DRIAP>().GetDataRow(p => p.ProductId == "burger.tapper.diamond.4");
			DiamondPriceText4.text = string.Format("${0:F2}", data2 != null ? data2.Price : 0f);

			// These parameter and product rows are read without a null check, so they must exist
			// in the tables.
			var multipleParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Shop_Manager_Lobby_Multiple");
			LobbyMultipleText.text = string.Format("x{0}", multipleParam.Value);

			multipleParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Shop_Manager_Night_Multiple");
			DutyMultipleText.text = string.Format("x{0}", multipleParam.Value);

			var data3 = GameEntry.DataTable.GetDataTable<DRIAP>().GetDataRow(p => p.ProductId == "burger.tapper.manager.1");
			LobbyPriceText.text = string.Format("${0:F2}", data3.Price);

			data3 = GameEntry.DataTable.GetDataTable<DRIAP>().GetDataRow(p => p.ProductId == "burger.tapper.manager.2");
			DutyPriceText.text = string.Format("${0:F2}", data3.Price);

			// An owned manager shows its badge and leaves the button disabled with no listener; an
			// unowned one gets a listener that starts the store purchase.
			var possessed = GameEntry.PersistentData.GetLobbyFlag();
			if (possessed)
			{
				ImgLobbyPossess.gameObject.SetActive(true);
				LobbyButton.interactable = false;
			}
			else
			{
				LobbyButton.interactable = true;
				LobbyButton.onClick.RemoveAllListeners();
				LobbyButton.onClick.AddListener(() =>
				{
					SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
					manager.BuyProduct("burger.tapper.manager.1");
						
					manager.IAPTry.goods = "lobbyManager";
					manager.SendEvent(SDKStatisticsEventType.IAPTry);
				});
			}

			possessed = GameEntry.PersistentData.GetDutyFlag();
			if (possessed)
			{
				ImgDutyPossess.gameObject.SetActive(true);
				DutyButton.interactable = false;
			}
			else
			{
				ImgDutyPossess.gameObject.SetActive(false);
				DutyButton.interactable = true;
				DutyButton.onClick.RemoveAllListeners();
				DutyButton.onClick.AddListener(() =>
				{
					SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
					manager.BuyProduct("burger.tapper.manager.2");
						
					manager.IAPTry.goods = "dutyManager";
					manager.SendEvent(SDKStatisticsEventType.IAPTry);
				});
			}

			// Each Init method attaches listeners and each Update method fills labels from the
			// saved state; the coin listeners parse their price labels, so UpdateCoinPanel must
			// have run before any click.
			InitEarningPanel();

			InitSuperBurgerPanel();
			UpdateSuperBurgerPanel();

			InitVipLevelPanel();
			UpdateVipLevelPanel();

			InitBuyCoinPanel();
			UpdateCoinPanel();

			// Tab switching between the selected offers and the shop list; both tab buttons are
			// recoloured so that the active tab uses the bright colours and the other tab uses the
			// muted ones.
			SelectedButton.onClick.RemoveAllListeners();
			SelectedButton.onClick.AddListener(()=>
				{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
				SelectedPanel.gameObject.SetActive(true);

					Color color;
					// TryParseHtmlString writes the parsed hex colour into color and returns
					// whether it parsed.
					ColorUtility.TryParseHtmlString("#508AFF", out color);
					SelectedButton.transform.Find("Image_Color").gameObject.GetComponent<Image>().color = color;
					ColorUtility.TryParseHtmlString("#54B1FF", out color);
					SelectedButton.transform.Find("Image_ColorBG").gameObject.GetComponent<Image>().color = color;
					SelectedButton.GetComponentInChildren<Text>().color = Color.white;

				ShopPanel.gameObject.SetActive(false);
					ColorUtility.TryParseHtmlString("#6c91bf", out color);
					ShopButton.transform.Find("Image_Color").gameObject.GetComponent<Image>().color = color;
					ColorUtility.TryParseHtmlString("#7fa8db", out color);
					ShopButton.transform.Find("Image_ColorBG").gameObject.GetComponent<Image>().color = color;
					ColorUtility.TryParseHtmlString("#c5dbf6", out color);
					ShopButton.GetComponentInChildren<Text>().color = color;
				});
			ShopButton.onClick.RemoveAllListeners();
			ShopButton.onClick.AddListener(()=>
				{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
				SelectedPanel.gameObject.SetActive(false);
				ShopPanel.gameObject.SetActive(true);

					Color color;
					ColorUtility.TryParseHtmlString("#4C507F", out color);
					SelectedButton.GetComponent<Image>().color = color;
					ColorUtility.TryParseHtmlString("#6c91bf", out color);
					SelectedButton.transform.Find("Image_Color").gameObject.GetComponent<Image>().color = color;
					ColorUtility.TryParseHtmlString("#7fa8db", out color);
					SelectedButton.transform.Find("Image_ColorBG").gameObject.GetComponent<Image>().color = color;
					ColorUtility.TryParseHtmlString("#c5dbf6", out color);
					SelectedButton.GetComponentInChildren<Text>().color = color;

					ColorUtility.TryParseHtmlString("#508AFF", out color);
					ShopButton.transform.Find("Image_Color").gameObject.GetComponent<Image>().color = color;
					ColorUtility.TryParseHtmlString("#54B1FF", out color);
					ShopButton.transform.Find("Image_ColorBG").gameObject.GetComponent<Image>().color = color;
					ShopButton.GetComponentInChildren<Text>().color = Color.white;
					// Refreshed when the shop tab is shown, so the locked or free state of the
					// earning buttons reflects the time that has passed.
					UpdateEarningPanel();
				});

			// Coins earned while the shop is open are shown on its coin label as they come in.
			GameEntry.Event.Subscribe(BurgerOutEvent.EventId, OnBurgerOut);

			// Three instances of each effect let up to three purchase effects play at once; the
			// Pick methods hand out an idle one.
			GameEntry.Resource.LoadAsset(AssetUtility.GetEffectAssets("P_GetReward_Coin"), new LoadAssetCallbacks((assetName, asset, duration, assetData) =>
			{
				// A load that completes after this opening was closed makes no effect.
				if (!Available || effects != coinEffects)
					return;
				coinEffects[0] = Instantiate((GameObject)asset);
				coinEffects[1] = Instantiate((GameObject)asset);
				coinEffects[2] = Instantiate((GameObject)asset);
			}));

			GameEntry.Resource.LoadAsset(AssetUtility.GetEffectAssets("P_GetReward_Diamond"), new LoadAssetCallbacks((assetName, asset, duration, assetData) =>
			{
				if (!Available || effects != coinEffects)
					return;
				diamondEffects[0] = Instantiate((GameObject)asset);
				diamondEffects[1] = Instantiate((GameObject)asset);
				diamondEffects[2] = Instantiate((GameObject)asset);
			}));

			// The restore button is kept hidden, although it still gets a listener that calls
			// RestoreProducts.
			RestoreButton.gameObject.SetActive(false);
			RestoreButton.onClick.RemoveAllListeners();
			RestoreButton.onClick.AddListener(()=>
			{
				manager.RestoreProducts();
			});

			// CheckVersion may collapse the tabs; the guide event then tells listeners that the
			// shop form has opened.
			CheckVersion();
			SendToGuideSystemEvent evt = ReferencePool.Acquire<SendToGuideSystemEvent>();
			evt.Type = GuideEventType.ShopFormOpen;
			GameEntry.Event.Fire(this, evt);
		}

		/// <summary>
		/// Reads the "Version" parameter, which must exist and parse as an integer. For version 1
		/// it hides the tab switch and the selected panel, shows only the shop list, and sets the
		/// bottom offset of the list's parent to 50 to use the freed space.
		/// </summary>
		private void CheckVersion()
		{
			var param = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow( p => p.Name == "Version");
			int version = int.Parse(param.Value);

			if (version == 1)
			{
				PanelSwitch.SetActive(false);
				SelectedPanel.gameObject.SetActive(false);
				ShopPanel.gameObject.SetActive(true);

				RectTransform panelRect = ShopPanel.transform.parent as RectTransform;
				Vector2 offsetMin = panelRect.offsetMin;
				offsetMin.y = 50;
				panelRect.offsetMin = offsetMin;
			}
		}

		/// <summary>
		/// Returns the first coin effect that has loaded and whose ParticleSystem is not playing,
		/// or null when all three are busy or not yet loaded. Callers then skip the effect and
		/// still grant the coins.
		/// </summary>
		private GameObject PickCoinEffect()
		{
			GameObject g = null;
			foreach (var effect in coinEffects)
			{
				if (effect == null || effect.GetComponent<ParticleSystem>().isPlaying)
				{
					continue;
				}

				g = effect;
				break;
			}

			return g;
		}

		/// <summary>
		/// Same selection as PickCoinEffect, over the diamond effect pool.
		/// </summary>
		private GameObject PickDiamondEffect()
		{
			GameObject g = null;
			foreach (var effect in diamondEffects)
			{
				if (effect == null || effect.GetComponent<ParticleSystem>().isPlaying)
				{
					continue;
				}

				g = effect;
				break;
			}

			return g;
		}


		/// <summary>
		/// For pack indexes 0 to 3, compares the saved purchase count with the row's Times limit.
		/// Example: Times 1 and one purchase made gives 1 &gt;= 1, so the sold-out overlay is shown
		/// and the button disabled. The table must have at least four rows, and row i goes with
		/// DiamondButton i+1.
		/// </summary>
		private void UpdateDiamondStatus()
		{
			var d = GameEntry.DataTable.GetDataTable<DRDiamond>().GetAllDataRows();
			var num = GameEntry.PersistentData.GetBuyDiamondTimes(0);
			if (num >= d[0].Times)
			{
				DiamondButton1.gameObject.transform.Find("Panel_Status/Panel_SoldOut").gameObject.SetActive(true);
				DiamondButton1.interactable = false;
			}
			else
			{
				DiamondButton1.gameObject.transform.Find("Panel_Status/Panel_SoldOut").gameObject.SetActive(false);
				DiamondButton1.interactable = true;
			}

			num = GameEntry.PersistentData.GetBuyDiamondTimes(1);
			if (num >= d[1].Times)
			{
				DiamondButton2.gameObject.transform.Find("Panel_Status/Panel_SoldOut").gameObject.SetActive(true);
				DiamondButton2.interactable = false;
			}
			else
			{
				DiamondButton2.gameObject.transform.Find("Panel_Status/Panel_SoldOut").gameObject.SetActive(false);
				DiamondButton2.interactable = true;
			}

			num = GameEntry.PersistentData.GetBuyDiamondTimes(2);
			if (num >= d[2].Times)
			{
				DiamondButton3.gameObject.transform.Find("Panel_Status/Panel_SoldOut").gameObject.SetActive(true);
				DiamondButton3.interactable = false;
			}
			else
			{
				DiamondButton3.gameObject.transform.Find("Panel_Status/Panel_SoldOut").gameObject.SetActive(false);
				DiamondButton3.interactable = true;
			}

			num = GameEntry.PersistentData.GetBuyDiamondTimes(3);
			if (num >= d[3].Times)
			{
				DiamondButton4.gameObject.transform.Find("Panel_Status/Panel_SoldOut").gameObject.SetActive(true);
				DiamondButton4.interactable = false;
			}
			else
			{
				DiamondButton4.gameObject.transform.Find("Panel_Status/Panel_SoldOut").gameObject.SetActive(false);
				DiamondButton4.interactable = true;
			}
		}

		private void UpdateFreeDiamondPanel()
		{
			// The daily claim limit parameter must exist and parse. Example: a limit of 3 with
			// three claims already made today sets usedUp; a claim made on an earlier date resets
			// the count to 0 instead. While a cooldown runs, OnUpdate disables the button again
			// regardless of this result.
			var dr = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Shop_FreeDiamonds_TimePerDay");
			var timePerDay = int.Parse(dr.Value);
			var getTime = GameEntry.PersistentData.GetFreeDiamondTime();
			var getPanel = FreeDiamondButton.gameObject.transform.Find("Image_BG/Panel_Get");
			var moreText = FreeDiamondButton.gameObject.transform.Find("Image_BG/Text_More");

			bool usedUp = false;
			if (getTime == System.DateTime.MinValue)
			{
				// 第一次拿时间
			}
			else
			{
				// 是否是第二天获得 日期不同
				var gotTimes = GameEntry.PersistentData.GotFreeDiamondTimes();
				// 判断时间 是否是同一天
				if (getTime.Date == System.DateTime.Now.Date)
				{
					// 同一天 次数用完就还不能获取
					if (gotTimes >= timePerDay)
					{
						usedUp = true;
					}
				}
				else
				{
					GameEntry.PersistentData.SetGotFreeDiamondTimes(0);
				}
			}

			if (usedUp)
			{
				getPanel.gameObject.SetActive(false);
				moreText.gameObject.SetActive(true);
				FreeDiamondButton.interactable = false;
			}
			else
			{
				getPanel.gameObject.SetActive(true);
				moreText.gameObject.SetActive(false);
				FreeDiamondButton.interactable = true;
			}
		}

		/// <summary>
		/// Coin packs bought with diamonds. Each listener parses its cost back from the price label
		/// that UpdateCoinPanel wrote. DiamondTry is always sent, and DiamondSuccess only when the
		/// player has enough diamonds.
		/// </summary>
		private void InitBuyCoinPanel()
		{
			LowCoinButton.onClick.RemoveAllListeners();
			LowCoinButton.onClick.AddListener(()=>
				{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
					int count = GameEntry.PersistentData.GetDiamondCount();
					int cost = int.Parse(LowCoinPriceText.text);
					manager.DiamondTry.goods = "coinLow";
					manager.DiamondSuccess.goods = "coinLow";
					manager.DiamondTry.level = GameEntry.PersistentData.GetPlayerLevel();
					manager.DiamondSuccess.level = manager.DiamondTry.level;
					manager.DiamondTry.diamond = count;
					manager.DiamondSuccess.diamond = count;
					manager.SendEvent(SDKStatisticsEventType.DiamondTry);

					if (count >= cost)
					{
						manager.SendEvent(SDKStatisticsEventType.DiamondSuccess);
					var coin = GameEntry.PersistentData.GetCoinCount();
					PlaySound(11);
					// Passing false makes AddCoins save the new coin total itself, because no
					// other code has added these coins yet.
					AddCoins(lowCoinRate, false);

					var effect = PickCoinEffect();
					if (effect != null)
					{
						effect.transform.SetParent(transform, false);
						effect.transform.position = LowCoinButton.transform.position;
						effect.GetComponent<ParMove>().Play(CoinText.gameObject.GetComponentInChildren<Image>().rectTransform);
					}

						AddDiamond(-cost);
						// Raises the purchase count for this pack; UpdateCoinPanel then uses it to
						// pick the next, higher price.
						GameEntry.PersistentData.BuyCoins(false);
						UpdateCoinPanel();
						UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, new ObjectPair(true, lowCoinRate));
					}
					else
					{
						UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, "Tips_NotEnoughDiamonds");
					}
				});

			HighCoinButton.onClick.RemoveAllListeners();
			HighCoinButton.onClick.AddListener(()=>
				{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
					int count = GameEntry.PersistentData.GetDiamondCount();
					int cost = int.Parse(HighCoinPriceText.text);
					manager.DiamondTry.goods = "coinHigh";
					manager.DiamondSuccess.goods = "coinHigh";
					manager.DiamondTry.level = GameEntry.PersistentData.GetPlayerLevel();
					manager.DiamondSuccess.level = manager.DiamondTry.level;
					manager.DiamondTry.diamond = count;
					manager.DiamondSuccess.diamond = count;
					manager.SendEvent(SDKStatisticsEventType.DiamondTry);

					if (count >= cost)
					{
						manager.SendEvent(SDKStatisticsEventType.DiamondSuccess);
					var coin = GameEntry.PersistentData.GetCoinCount();
					PlaySound(11);
					var effect = PickCoinEffect();
					if (effect != null)
					{
						effect.transform.SetParent(transform, false);
						effect.transform.position = HighCoinButton.transform.position;
						effect.GetComponent<ParMove>().Play(CoinText.gameObject.GetComponentInChildren<Image>().rectTransform);
					}

					// The high pack follows the same steps as the low pack, with its own rate and
					// counter.
					AddCoins(highCoinRate, false);

						AddDiamond(-cost);
						GameEntry.PersistentData.BuyCoins(true);
						UpdateCoinPanel();
						UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, new ObjectPair(true, highCoinRate));
					}
					else
					{
						UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, "Tips_NotEnoughDiamonds");
					}
				});
		}

		/// <summary>
		/// Moves the diamond label from orgDiamond toward orgDiamond + diff over duration seconds,
		/// one step per frame. Both branches produce the same fraction, time / duration, clamped by
		/// Lerp to 0–1. Example: diff -30 at half the duration gives t 0.5 and shows org - 15. The
		/// last line writes the exact final value, in case the last frame stopped short.
		/// </summary>
		private IEnumerator AddDiamondCo(float duration, int orgDiamond, int diff)
		{
			float time = 0;
			bool increase = true;
			if (diff < 0)
			{
				increase = false;
			}
			else if (diff == 0)
			{
				StopCoroutine(diamondCoroutine);
				yield return null;
			}
			else
			{
				UIExtension.PlayDiamondAnimation(DiamondText.GetComponentInChildren<Image>(), "Coin_Zoom");
			}

			while (time < duration)
			{
				time += Time.deltaTime;
				float t;
				if (increase)
				{
					t = Mathf.Lerp(0, 1, time / duration);
				}
				else
				{
					t = Mathf.Lerp(1, 0, 1 - time / duration);
				}

				int d = (int)(diff * t);
				DiamondText.text = (orgDiamond + d).ToString();
				yield return new WaitForEndOfFrame();
			}

			DiamondText.text = (orgDiamond + diff).ToString();
		}

		/// <summary>
		/// Reads the saved count, starts the label animation from that value, and saves the new
		/// total at once, so stored data is correct before the animation ends. A second call during
		/// an animation stops it and restarts from the saved total. The DiamondChanged event lets
		/// other listeners refresh.
		/// </summary>
		private void AddDiamond(int diff)
		{
			var diamond = GameEntry.PersistentData.GetDiamondCount();
			if (diamondCoroutine != null)
			{
				StopCoroutine(diamondCoroutine);
			}

			if (diff > 0)
			{
				PlaySound(1);
			}

			diamondCoroutine = StartCoroutine(AddDiamondCo(0.5f, diamond, diff));

			GameEntry.PersistentData.SetDiamondCount(diamond + diff);
			var evt = ReferencePool.Acquire<CommonEvent>();
			evt.EventType = CommonEventType.DiamondChanged;
			GameEntry.Event.Fire(this, evt);
		}

		/// <summary>
		/// Coin version of AddDiamondCo. BigInteger cannot be multiplied by a float, so the
		/// progress becomes an integer percentage. Example: diff 1000 at 37.8% progress gives 37,
		/// and the label shows org + 370, so the label moves in 1% steps.
		/// </summary>
		private IEnumerator AddCoinsCo(float duration, BigInteger orgCoin, BigInteger diff)
		{
			float time = 0;
			bool increase = true;
			if (diff < 0)
			{
				increase = false;
			}
			else if (diff == 0)
			{
				StopCoroutine(coinCoroutine);
				yield return null;
			}
			else
			{
				UIExtension.PlayCoinAnimation(CoinText.GetComponentInChildren<Image>(), "Coin_Zoom");
			}

			while (time < duration)
			{
				time += Time.deltaTime;
				int percentage;
				if (increase)
				{
					percentage = (int)(Mathf.Lerp(0, 1, time / duration) * 100);
				}
				else
				{
					percentage = (int)(Mathf.Lerp(1, 0, 1 - time / duration) * 100);
				}

				BigInteger coinDiff = diff * percentage / 100;
				CoinText.text = (orgCoin + coinDiff).CustomString();
				yield return new WaitForEndOfFrame();
			}

			CoinText.text = (orgCoin + diff).CustomString();
		}

		/// <summary>
		/// With saved true (the default, used for burger-out coins), the caller has already stored
		/// the coins, so the animation starts from coins - diff: a stored 500 after +100 animates
		/// from 400 to 500. With saved false, this method stores coins + diff and animates up from
		/// the old total.
		/// </summary>
		private void AddCoins(BigInteger diff, bool saved = true)
		{
			var coins = GameEntry.PersistentData.GetCoinCount();
			if (saved)
			{
				coins -= diff;
			}
			else
			{
				GameEntry.PersistentData.SetCoinCount(coins + diff);
			}

			if (coinCoroutine != null)
			{
				StopCoroutine(coinCoroutine);
			}

			coinCoroutine = StartCoroutine(AddCoinsCo(0.5f, coins, diff));
		}

		/// <summary>
		/// Each pack's purchase count is capped at 2 and used as an index into its comma-separated
		/// price list. Example: "10,20,30" with five purchases gives index 2 and a price of 30. The
		/// list needs at least three entries.
		/// </summary>
		private void UpdateCoinPanel()
		{
			var num = GameEntry.PersistentData.GetBuyCoinsTimes(false);
			if (num > 2)
			{
				num = 2;
			}

			var data = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Shop_BuyCoins_Less");
			var arr = data.Value.Split(',');
			var price = int.Parse(arr[num]);
			LowCoinPriceText.text = string.Format("{0}", price);
			
			num = GameEntry.PersistentData.GetBuyCoinsTimes(true);
			if (num > 2)
			{
				num = 2;
			}

			data = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Shop_BuyCoins_More");
			arr = data.Value.Split(',');
			price = int.Parse(arr[num]);
			HighCoinPriceText.text = string.Format("{0}", price);

			var level = GameEntry.PersistentData.GetPlayerLevel();
			// The coin amounts come from the DRCoin row whose id is the player level. Levels
			// beyond the table fall back to the row with the highest Id.
			var d = GameEntry.DataTable.GetDataTable<DRCoin>().GetDataRow(level);
			if (d == null)
			{
                d = GameEntry.DataTable.GetDataTable<DRCoin>().GetAllDataRows().OrderBy(p => p.Id).Last();
            }

			LowCoinText.text = d.Lower.CustomString();
			HighCoinText.text = d.Higher.CustomString();
			lowCoinRate = d.Lower;
			highCoinRate = d.Higher;
		}

		/// <summary>
		/// Raises the super burger level for diamonds. At the highest level NextLevel returns null,
		/// so nothing is charged or sent and only the panel is refreshed. The new level is saved
		/// before the diamonds are taken, and the level-up event is fired after both.
		/// </summary>
		private void InitSuperBurgerPanel()
		{
			SuperBurgerButton.onClick.RemoveAllListeners();
			SuperBurgerButton.onClick.AddListener(()=>
				{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
					int level = GameEntry.PersistentData.GetSuperBurgerLevel();
					var d = GameEntry.DataTable.GetDataTable<DRSuperDrink>().GetDataRow(level);
					var nextD = d.NextLevel();
					if (nextD != null)
					{
						var count = GameEntry.PersistentData.GetDiamondCount();
					manager.DiamondTry.goods = "SuperBurger";
					manager.DiamondTry.level = GameEntry.PersistentData.GetPlayerLevel();
					manager.DiamondTry.diamond = count;
					manager.DiamondSuccess.goods = "SuperBurger";
					manager.DiamondSuccess.level = manager.DiamondTry.level;
					manager.DiamondSuccess.diamond = count;
					manager.SendEvent(SDKStatisticsEventType.DiamondTry);

						if (count >= nextD.Cost)
						{
						manager.SendEvent(SDKStatisticsEventType.DiamondSuccess);
							GameEntry.PersistentData.SetSuperBurgerLevel(level + 1);
							AddDiamond(-nextD.Cost);

							var evt = ReferencePool.Acquire<CommonEvent>();
							evt.EventType = CommonEventType.SuperBurgerLevelUp;
							GameEntry.Event.Fire(this, evt);

							var tips = LocalizeFormatHelper.GetLocalizedString("Shop_Tips_SuperDrink");
							var s = LocalizeFormatHelper.FormatValue(tips, nextD.Quantity);
							UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, s);
						manager.SuperBurger.lv = level + 1;
							manager.SuperBurger.level = GameEntry.PersistentData.GetPlayerLevel();
							manager.SendEvent(SDKStatisticsEventType.SuperBurger);
						}
						else
						{
							UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, "Tips_NotEnoughDiamonds");
						}
					}

					UpdateSuperBurgerPanel();
				});
		}

		/// <summary>
		/// The row for the current level must exist. At the highest level, the arrow and button are
		/// turned off, the max panel is shown, and only the higher label gets the current level.
		/// Otherwise the labels show current → next level and the next level's cost.
		/// </summary>
		private void UpdateSuperBurgerPanel()
		{
			var level = GameEntry.PersistentData.GetSuperBurgerLevel();
			var d = GameEntry.DataTable.GetDataTable<DRSuperDrink>().GetDataRow(level);
			var nextD = d.NextLevel();
			var levelFormat = LocalizeFormatHelper.GetLocalizedString("Level_LV");
			if (nextD == null)
			{
				ImgSuperBurgerArrow.gameObject.SetActive(false);
				SuperBurgerButton.interactable = false;
				ImgMaxPanel.gameObject.SetActive(true);
				SuperBurgerLevelHigher.text = LocalizeFormatHelper.FormatValue(levelFormat, d.Id);
			}
			else
			{
				ImgSuperBurgerArrow.gameObject.SetActive(true);
				SuperBurgerButton.interactable = true;
				ImgMaxPanel.gameObject.SetActive(false);
				SuperBurgerLevelLower.text = LocalizeFormatHelper.FormatValue(levelFormat, d.Id);
				SuperBurgerLevelHigher.text = LocalizeFormatHelper.FormatValue(levelFormat, nextD.Id);
				SuperBurgerPrice.text = string.Format("{0}", nextD.Cost);
			}
		}

		/// <summary>
		/// VIP level purchase; it follows the same flow as the super burger button, using the VIP
		/// table, saved VIP level and VipLevelUp event.
		/// </summary>
		private void InitVipLevelPanel()
		{
			VipLevelButton.onClick.RemoveAllListeners();
			VipLevelButton.onClick.AddListener(()=>
				{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
					int level = GameEntry.PersistentData.GetVipLevel();
					var d = GameEntry.DataTable.GetDataTable<DRVipLevel>().GetDataRow(level);
					var nextD = d.NextLevel();
					if (nextD != null)
					{
						var count = GameEntry.PersistentData.GetDiamondCount();
					manager.DiamondTry.goods = "Vip";
					manager.DiamondTry.level = GameEntry.PersistentData.GetPlayerLevel();
					manager.DiamondTry.diamond = count;
					manager.DiamondSuccess.goods = "Vip";
					manager.DiamondSuccess.level = manager.DiamondTry.level;
					manager.DiamondSuccess.diamond = count;
					manager.SendEvent(SDKStatisticsEventType.DiamondTry);

						if (count >= nextD.Cost)
						{
						manager.SendEvent(SDKStatisticsEventType.DiamondSuccess);
							GameEntry.PersistentData.SetVipLevel(level + 1);
							AddDiamond(-nextD.Cost);

							var evt = ReferencePool.Acquire<CommonEvent>();
							evt.EventType = CommonEventType.VipLevelUp;
							GameEntry.Event.Fire(this, evt);

							var tips = LocalizeFormatHelper.GetLocalizedString("Shop_Tips_Vip");
							var s = LocalizeFormatHelper.FormatValue(tips, nextD.Quantity);
							UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, s);
						manager.VipCustomer.lv = level + 1;
							manager.VipCustomer.level = GameEntry.PersistentData.GetPlayerLevel();
							manager.SendEvent(SDKStatisticsEventType.VipCustomer);
						}
						else
						{
							UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, "Tips_NotEnoughDiamonds");
						}
					}

					UpdateVipLevelPanel();
				});
		}

		/// <summary>
		/// VIP version of UpdateSuperBurgerPanel, with the same handling of the highest level.
		/// </summary>
		private void UpdateVipLevelPanel()
		{
			var level = GameEntry.PersistentData.GetVipLevel();
			var d = GameEntry.DataTable.GetDataTable<DRVipLevel>().GetDataRow(level);
			var nextD = d.NextLevel();

			var levelFormat = LocalizeFormatHelper.GetLocalizedString("Level_LV");
			if (nextD == null)
			{
				ImgVipArrow.gameObject.SetActive(false);
				VipLevelButton.interactable = false;
				ImgVipMaxPanel.gameObject.SetActive(true);
				VipHigherText.text = LocalizeFormatHelper.FormatValue(levelFormat, d.Id);
			}
			else
			{
				ImgVipArrow.gameObject.SetActive(true);
				VipLevelButton.interactable = true;
				ImgVipMaxPanel.gameObject.SetActive(false);
				VipLowerText.text = LocalizeFormatHelper.FormatValue(levelFormat, d.Id);
				VipHigherText.text = LocalizeFormatHelper.FormatValue(levelFormat, nextD.Id);
				VipPriceText.text = string.Format("{0}", nextD.Cost);
			}
		}

		private void InitEarningPanel()
		{
			// The saved ad earning is a pair of a duration in seconds and a start time. Example: a
			// 300-second boost started 100 seconds ago is still active, so the group holding the
			// earning buttons, two levels above EarningButton1, is hidden.
			var adEarning = GameEntry.PersistentData.GetAdEarning();
			bool activeAd = false;
			if (adEarning != null)
			{
				var adTime = (DateTime)adEarning.Second;
				var adSeconds = (int)adEarning.First;
				if ((DateTime.Now - adTime).TotalSeconds < adSeconds)
				{
					activeAd = true;
				}
			}

			if (activeAd)
			{
				EarningButton1.transform.parent.parent.gameObject.SetActive(false);
			}
			else
			{
				EarningButton1.transform.parent.parent.gameObject.SetActive(true);
			}

			var datas = GameEntry.DataTable.GetDataTable<DREarning>().GetAllDataRows();
			// Labels and listeners are set only when the table has exactly four rows; with any
			// other count the buttons keep no listeners from this call.
			if (datas.Length != 4)
			{
				return;
			}

			EarningCostText1.text = string.Format("{0}", datas[0].DiamondCost);
			EarningCostText2.text = string.Format("{0}", datas[1].DiamondCost);
			EarningCostText3.text = string.Format("{0}", datas[2].DiamondCost);
			EarningCostText4.text = string.Format("{0}", datas[3].DiamondCost);
			// The lock mask over each button repeats that button's cost so the price stays
			// readable while locked.
			var text = ImgDisableMask1.GetComponentInChildren<Text>();
			text.text = EarningCostText1.text;
			text = ImgDisableMask2.GetComponentInChildren<Text>();
			text.text = EarningCostText2.text;
			text = ImgDisableMask3.GetComponentInChildren<Text>();
			text.text = EarningCostText3.text;
			text = ImgDisableMask4.GetComponentInChildren<Text>();
			text.text = EarningCostText4.text;
			EarningTimeText1.text = string.Format("{0} min", datas[0].Time);
			EarningTimeText2.text = string.Format("{0} min", datas[1].Time);
			EarningTimeText3.text = string.Format("{0} min", datas[2].Time);
			EarningTimeText4.text = string.Format("{0} min", datas[3].Time);

				var incomeFormat = LocalizeFormatHelper.GetLocalizedString("Shop_Income");
			EarningFacText1.text = LocalizeFormatHelper.FormatValue(incomeFormat, datas[0].Multiple);
			EarningFacText2.text = LocalizeFormatHelper.FormatValue(incomeFormat, datas[1].Multiple);
			EarningFacText3.text = LocalizeFormatHelper.FormatValue(incomeFormat, datas[2].Multiple);
			EarningFacText4.text = LocalizeFormatHelper.FormatValue(incomeFormat, datas[3].Multiple);

			EarningButton1.onClick.RemoveAllListeners();
			EarningButton1.onClick.AddListener(()=>
				{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
				BuyEarning(1);
				});

			EarningButton2.onClick.RemoveAllListeners();
			EarningButton2.onClick.AddListener(()=>
				{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
				BuyEarning(2);
				});


			EarningButton3.onClick.RemoveAllListeners();
			EarningButton3.onClick.AddListener(()=>
				{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
				BuyEarning(3);
				});


			EarningButton4.onClick.RemoveAllListeners();
			EarningButton4.onClick.AddListener(()=>
				{
				SoundExtension.PlaySound (GameEntry.Sound, SoundType.UIClick);
				BuyEarning(4);
				});
		}

		/// <summary>
		/// Maps button index 1–4 to earning row ids 11, 12, 21 and 22 and to their analytics names;
		/// any other index falls to 22. When the player can afford it, the chosen id is saved with
		/// the current time, the cost is charged, a tip shows the multiple and duration, and
		/// TmpEarningBought is fired. The panel is refreshed in both cases so the buttons lock
		/// while the boost runs.
		/// </summary>
		private void BuyEarning(int index)
		{
			int id = 0;
			if (index == 1)
			{
				id = 11;
				manager.DiamondTry.goods = "earning11";
				manager.DiamondSuccess.goods = "earning11";
			}
			else if (index == 2)
			{
				id = 12;
				manager.DiamondTry.goods = "earning12";
				manager.DiamondSuccess.goods = "earning12";
			}
			else if (index == 3)
			{
				id = 21;
				manager.DiamondTry.goods = "earning21";
				manager.DiamondSuccess.goods = "earning21";
			}
			else
			{
				id = 22;
				manager.DiamondTry.goods = "earning22";
				manager.DiamondSuccess.goods = "earning22";
			}

			var d = GameEntry.DataTable.GetDataTable<DREarning>().GetDataRow(id);
			var count = GameEntry.PersistentData.GetDiamondCount();
			manager.DiamondTry.level = GameEntry.PersistentData.GetPlayerLevel();
			manager.DiamondTry.diamond = count;
			manager.DiamondSuccess.level = manager.DiamondTry.level;
			manager.DiamondSuccess.diamond = count;
			manager.SendEvent(SDKStatisticsEventType.DiamondTry);
			if (d.DiamondCost > count)
			{
				UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, "Tips_NotEnoughDiamonds");
			}
			else
			{
				manager.SendEvent(SDKStatisticsEventType.DiamondSuccess);
				GameEntry.PersistentData.SetEarningData(id);
				AddDiamond(-d.DiamondCost);
					var tipsFormat = LocalizeFormatHelper.GetLocalizedString("Shop_Tips_Earning");
					var s = LocalizeFormatHelper.FormatValue(tipsFormat, d.Multiple, d.Time);
				UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, s);

				var evt = ReferencePool.Acquire<CommonEvent>();
				evt.EventType = CommonEventType.TmpEarningBought;
				GameEntry.Event.Fire(this, evt);
			}

			UpdateEarningPanel();
		}

		private void UpdateEarningPanel()
		{
			// Saved earning data is a pair of a row id and a start time; no data means nothing is
			// running.
			var earnData = GameEntry.PersistentData.GetEarningData();
			bool isAvailable = false;
			int id = 0;
			if (earnData == null)
			{
				isAvailable = true;
			}
			else
			{
				DateTime time = (DateTime)earnData.Second;
 				id = (int)earnData.First;
				var data = GameEntry.DataTable.GetDataTable<DREarning>().GetDataRow(id);
				// Example: a row Time of 30 with a purchase made 31 minutes ago gives 31 > 30, so
				// every button becomes available again.
				if ((DateTime.Now - time).TotalMinutes > data.Time)
				{
					isAvailable = true;
				}
			}

			if (isAvailable)
			{
				ImgDisableMask1.gameObject.SetActive(false);
				ImgDisableMask2.gameObject.SetActive(false);
				ImgDisableMask3.gameObject.SetActive(false);
				ImgDisableMask4.gameObject.SetActive(false);
				EarningButton1.interactable = true;
				EarningButton2.interactable = true;
				EarningButton3.interactable = true;
				EarningButton4.interactable = true;

				OperatingText1.gameObject.SetActive(false);
				OperatingText2.gameObject.SetActive(false);
				OperatingText3.gameObject.SetActive(false);
				OperatingText4.gameObject.SetActive(false);
			}
			else
			{
				// While a boost runs, all four buttons are locked, and only the running boost's
				// label is shown, restarting its "Text_In" tween; an id other than 11, 12 or 21
				// shows the fourth label.
				ImgDisableMask1.gameObject.SetActive(true);	
				ImgDisableMask2.gameObject.SetActive(true);
				ImgDisableMask3.gameObject.SetActive(true);
				ImgDisableMask4.gameObject.SetActive(true);
				EarningButton1.interactable = false;
				EarningButton2.interactable = false;
				EarningButton3.interactable = false;
				EarningButton4.interactable = false;
				OperatingText1.gameObject.SetActive(false);
				OperatingText2.gameObject.SetActive(false);
				OperatingText3.gameObject.SetActive(false);
				OperatingText4.gameObject.SetActive(false);
				if (id == 11)
				{
					OperatingText1.gameObject.SetActive(true);
					var animation = OperatingText1.gameObject.GetComponent<DOTweenAnimation>();
					animation.DORestartById("Text_In");
				}
				else if (id == 12)
				{
					OperatingText2.gameObject.SetActive(true);
					var animation = OperatingText2.gameObject.GetComponent<DOTweenAnimation>();
					animation.DORestartById("Text_In");
				}
				else if (id == 21)
				{
					OperatingText3.gameObject.SetActive(true);
					var animation = OperatingText3.gameObject.GetComponent<DOTweenAnimation>();
					animation.DORestartById("Text_In");
				}
				else
				{
					OperatingText4.gameObject.SetActive(true);
					var animation = OperatingText4.gameObject.GetComponent<DOTweenAnimation>();
					animation.DORestartById("Text_In");
				}
			}
		}

		/// <summary>
		/// Maps the pack index to its store product and analytics name. The listeners pass only
		/// 1–4. Diamonds are granted later in OnBoughtEvent, not here.
		/// </summary>
		private void DiamondButtonClicked(int index)
		{
			string id = null;
			switch (index)
			{
				case 1:
					id = "burger.tapper.diamond.1";
					manager.IAPTry.goods = "diamond1";
					break;
				case 2:
					id = "burger.tapper.diamond.2";
					manager.IAPTry.goods = "diamond2";
					break;
				case 3:
					id = "burger.tapper.diamond.3";
					manager.IAPTry.goods = "diamond3";
					break;
				case 4:
					id = "burger.tapper.diamond.4";
					manager.IAPTry.goods = "diamond4";
					break;
				default:
					break;
			}

			manager.BuyProduct(id);
			manager.SendEvent(SDKStatisticsEventType.IAPTry);
		}

		/// <summary>
		/// Shows the gift's diamond tip, waits 1.5 seconds of scaled time, then shows the
		/// ad-removal tip, so the two messages appear one after the other.
		/// </summary>
		private IEnumerator TipNewPlayerGiftCo(int diamond)
		{
			UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, new ObjectPair(false, diamond));
			yield return new WaitForSeconds(1.5f);

			UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, "Shop_Tips_RemoveAD");
		}

		/// <summary>
		/// Handles a restored store purchase. The gift and ad-removal products only refresh the
		/// offer panel from the saved flags. The manager products mark the offer as owned and fire
		/// the same bought events as a new purchase.
		/// </summary>
		private void OnProductRestore(object sender, GameEventArgs e)
		{
			var ev = e as ProductRestoreArgs;
			var pid = ev.ProductId;
			if (pid == "burger.tapper.freshgift.3" || pid == "burger.tapper.freshgift.2" || pid == "burger.tapper.freshgift.1")
			{
				UpdateNewPlayerUI();
			}
			else if (pid == "burger.tapper.manager.2")
			{
				ImgDutyPossess.gameObject.SetActive(true);
				DutyButton.interactable = false;
				var evt = ReferencePool.Acquire<CommonEvent>();
				evt.EventType = CommonEventType.DutyManagerBought;
				GameEntry.Event.Fire(this, evt);
			}
			else if (pid == "burger.tapper.manager.1")
			{
				ImgLobbyPossess.gameObject.SetActive(true);
				LobbyButton.interactable = false;
				var evt = ReferencePool.Acquire<CommonEvent>();
				evt.EventType = CommonEventType.LobbyManagerBought;
				GameEntry.Event.Fire(this, evt);
			}
		}

		private void OnBoughtEvent(object sender, GameEventArgs e)
		{
			// A failed purchase shows EventData itself as the tip text; a successful one carries
			// purchase JSON that is parsed into PurchaseData.
			var evt = e as ProductBoughtArgs;
			if (evt.Success)
			{
				var data = JsonUtility.FromJson<PurchaseData>(evt.EventData);
				var pId = data.productId;
				if (pId ==  "burger.tapper.freshgift.1" || pId == "burger.tapper.freshgift.2")
				{
					// freshgift.1 grants the diamonds from parameter row 25 and also removes ads;
					// freshgift.2 grants row 26 only. Both mark the gift as bought so it is not
					// offered again.
					if (pId == "burger.tapper.freshgift.1")
					{
						manager.IAPSuccess.goods = "newGift";
						var diamApart = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(25);
						StartCoroutine(TipNewPlayerGiftCo(int.Parse(diamApart.Value)));
						AddDiamond(int.Parse(diamApart.Value));
						GameEntry.PersistentData.SetNoAdFlag(true);
					}
					else
					{
						manager.IAPSuccess.goods = "newDiamondGift";
						var diamApart = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(26);
						UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, new ObjectPair(false, int.Parse(diamApart.Value)));
						AddDiamond(int.Parse(diamApart.Value));
					}

					GameEntry.PersistentData.SetNewPlayerGiftFlag(true);

					UpdateNewPlayerUI();

					manager.SendEvent(SDKStatisticsEventType.IAPSuccess);

					manager.NewGift.method = "shop";
					manager.SendEvent(SDKStatisticsEventType.NewGift);
				}
				else if (pId == "burger.tapper.freshgift.3")
				{
					GameEntry.PersistentData.SetNoAdFlag(true);
					UpdateNewPlayerUI();
					manager.IAPSuccess.goods = "NoAD";

					UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, "Shop_Tips_RemoveAD");
					manager.SendEvent(SDKStatisticsEventType.IAPSuccess);
				}
				else if (pId == "burger.tapper.diamond.1" || pId == "burger.tapper.diamond.2" || pId == "burger.tapper.diamond.3" || pId == "burger.tapper.diamond.4")
				{
					// The product row's Id is used as the DRDiamond row id. The grant is Base +
					// Free, for example 100 + 20 = 120 diamonds, and the purchase is consumed with
					// manager.ConsumePurchase only after the diamonds have been added.
					var pd = GameEntry.DataTable.GetDataTable<DRIAP>().GetDataRow(p => p.ProductId == pId);
					if (pd != null)
					{
						var d = GameEntry.DataTable.GetDataTable<DRDiamond>().GetDataRow(pd.Id);
						if (d != null)
						{
							PlaySound(1);
							var effect = PickDiamondEffect();
							if (effect != null)
							{
								// The effect is moved under the matching pack's button so that it
								// starts there, then flies to the diamond label.
								effect.transform.SetParent(transform, false);

								if (pId == "burger.tapper.diamond.1")
								{
									effect.transform.SetParent(DiamondButton1.transform, false);
								}
								else if (pId == "burger.tapper.diamond.2")
								{
									effect.transform.SetParent(DiamondButton2.transform, false);
								}
								else if (pId == "burger.tapper.diamond.3")
								{
									effect.transform.SetParent(DiamondButton3.transform, false);
								}
								else if (pId == "burger.tapper.diamond.4")
								{
									effect.transform.SetParent(DiamondButton4.transform, false);	
								}

								var parMove = effect.GetComponent<ParMove>();
								parMove.Play(DiamondText.gameObject.GetComponentInChildren<Image>().rectTransform);
							}

						AddDiamond(d.Base + d.Free);
						manager.ConsumePurchase(evt.EventData);
							UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, new ObjectPair(false, d.Base + d.Free));
						}
					}

					// The pack's purchase count goes up even when the rows above were not found;
					// UpdateDiamondStatus then marks the pack sold out once the count reaches its
					// limit.
					if (pId == "burger.tapper.diamond.1")
					{
						manager.IAPSuccess.goods = "diamond1";
						var t = GameEntry.PersistentData.GetBuyDiamondTimes(0);
						GameEntry.PersistentData.SetBuyDiamondTimes(0, t + 1);
					}
					else if (pId == "burger.tapper.diamond.2")
					{
						manager.IAPSuccess.goods = "diamond2";
						var t = GameEntry.PersistentData.GetBuyDiamondTimes(1);
						GameEntry.PersistentData.SetBuyDiamondTimes(1, t + 1);
					}
					else if (pId == "burger.tapper.diamond.3")
					{
						manager.IAPSuccess.goods = "diamond3";
						var t = GameEntry.PersistentData.GetBuyDiamondTimes(2);
						GameEntry.PersistentData.SetBuyDiamondTimes(2, t + 1);
					}
					else if (pId == "burger.tapper.diamond.4")
					{
						manager.IAPSuccess.goods = "diamond4";
						var t = GameEntry.PersistentData.GetBuyDiamondTimes(3);
						GameEntry.PersistentData.SetBuyDiamondTimes(3, t + 1);
					}

					UpdateDiamondStatus();

					manager.SendEvent(SDKStatisticsEventType.IAPSuccess);
				}
				else if (pId == "burger.tapper.manager.1")
				{
					// The owned flag is saved so that the next OnOpen disables this button, and
					// the event lets other code start the manager.
					ImgLobbyPossess.gameObject.SetActive(true);
					LobbyButton.interactable = false;

					UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, "Shop_Tips_Lobby");
					GameEntry.PersistentData.SetLobbyFlag(true);

					var evt1 = ReferencePool.Acquire<CommonEvent>();
					evt1.EventType = CommonEventType.LobbyManagerBought;
					GameEntry.Event.Fire(this, evt1);

					manager.IAPSuccess.goods = "lobbyManager";
					manager.SendEvent(SDKStatisticsEventType.IAPSuccess);
				}
				else if (pId == "burger.tapper.manager.2")
				{
					ImgDutyPossess.gameObject.SetActive(true);
					DutyButton.interactable = false;
					GameEntry.PersistentData.SetDutyFlag(true);

					UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, "Shop_Tips_Duty");
					var evt1 = ReferencePool.Acquire<CommonEvent>();
					evt1.EventType = CommonEventType.DutyManagerBought;
					GameEntry.Event.Fire(this, evt1);

					manager.IAPSuccess.goods = "dutyManager";
					manager.SendEvent(SDKStatisticsEventType.IAPSuccess);
				}
			}
			else
			{
				UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, evt.EventData);
			}
		}

		/// <summary>
		/// Chooses one of three states from the saved flags. Gift bought: owned badge shown and
		/// NoAd button hidden. Gift not bought but ads already removed: the diamond-only gift from
		/// row 26 at the freshgift.2 price, with the NoAd button and bundle images hidden. Neither
		/// owned: the NoAd button with the freshgift.3 price, and the gift from row 25 at the
		/// freshgift.1 price.
		/// </summary>
		private void UpdateNewPlayerUI()
		{
			var flag = GameEntry.PersistentData.GetNewPlayerGiftFlag();
			if (flag)
			{
				ImgNewGiftPossess.gameObject.SetActive(true);
				NoAdButton.gameObject.SetActive(false);
			}
			else
			{
				if (GameEntry.PersistentData.NoAdFlag())
				{
					var Text = LocalizeFormatHelper.GetLocalizedString("Shop_New_DiamondGift");
					NewPlayerText.text = Text;
					NoAdButton.gameObject.SetActive(false);
					PlusStaticImage.gameObject.SetActive(false);
					NoAdStaticImage.gameObject.SetActive(false);
					var diamApart = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(26);
					NPGiftDiamondText.text = diamApart.Value;

					var prd2 = GameEntry.DataTable.GetDataTable<DRIAP>().GetDataRow(p => p.ProductId == "burger.tapper.freshgift.2");
					NPGiftPriceText.text = string.Format("${0:F2}", prd2.Price);
				}
				else
				{
					NoAdButton.gameObject.SetActive(true);

					var prd2 = GameEntry.DataTable.GetDataTable<DRIAP>().GetDataRow(p => p.ProductId == "burger.tapper.freshgift.3");
					NoAdPriceText.text = string.Format("${0:F2}", prd2.Price);

					var diamApart = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(25);
					NPGiftDiamondText.text = diamApart.Value;

					prd2 = GameEntry.DataTable.GetDataTable<DRIAP>().GetDataRow(p => p.ProductId == "burger.tapper.freshgift.1");
					NPGiftPriceText.text = string.Format("${0:F2}", prd2.Price);
				}
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
		}

		protected override void OnResume()
		{
			base.OnResume();
		}

		/// <summary>
		/// Runs every frame while the form is open. After the cooldown it shows the reward panel
		/// and calls UpdateFreeDiamondPanel every frame, so the daily limit decides whether the
		/// button is enabled. During the cooldown it lowers CounterDownTime by the frame time and
		/// keeps the button disabled.
		/// </summary>
		protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
		{
			base.OnUpdate(elapseSeconds, realElapseSeconds);
			if (freeDiamondTime != System.DateTime.MinValue)
			{
				var sinceClaim = System.DateTime.Now - freeDiamondTime;
				var secondsSinceClaim = (int)sinceClaim.TotalSeconds;

				if (secondsSinceClaim > cdTime)
				{
					FreeDiamondPanel.gameObject.SetActive(true);
					CDPanel.SetActive(false);
					UpdateFreeDiamondPanel();
				}
				else
				{
					CounterDownTime = CounterDownTime.AddSeconds(-elapseSeconds);
					// When the counter reaches or passes the base date, a zeroed clock is printed
					// instead of a wrapped-around time.
					if (CounterDownTime > new DateTime(2000, 1, 1))
					{
						CDText.text = CounterDownTime.ToString("HH:mm:ss");
					}
					else
					{
						CDText.text = CounterDownTime.ToString("00:00:00");
					}

					FreeDiamondPanel.gameObject.SetActive(false);
					CDPanel.SetActive(true);
					FreeDiamondButton.interactable = false;	
				}
			}
			else
			{
				FreeDiamondPanel.gameObject.SetActive(true);
				CDPanel.SetActive(false);
			}
		}

		/// <summary>
		/// Burger-out coins are saved elsewhere, so AddCoins is called with its default saved =
		/// true and only animates the label up to the stored total.
		/// </summary>
		private void OnBurgerOut(object sender, GameEventArgs e)
		{
			var evt = e as BurgerOutEvent;
			AddCoins(evt.AddedCoin);
		}

		/// <summary>
		/// Rewinds every DOTween animation under the form so the next opening starts from the first
		/// frame, destroys this opening's effect instances, and removes the handlers added in
		/// OnOpen.
		/// </summary>
		protected override void OnClose(object userData)
		{
			base.OnClose(userData);
			var elems = GetComponentsInChildren<DOTweenAnimation>();
			foreach (var element in elems)
			{
				element.DORewind();
			}

			foreach (var element in coinEffects)
			{
				Destroy(element);
			}

			foreach (var element in diamondEffects)
			{
				Destroy(element);
			}

			GameEntry.Event.Unsubscribe(ProductBoughtArgs.EventId, OnBoughtEvent);
			GameEntry.Event.Unsubscribe(BurgerOutEvent.EventId, OnBurgerOut);
			GameEntry.Event.Unsubscribe(ProductRestoreArgs.EventId, OnProductRestore);
		}

		/// <summary>
		/// Called back after a reward video. Only a played FreeDiamond video does anything here.
		/// </summary>
		public void AdEvent(bool played, AdType adType)
		{
			if (played)
			{
				if (adType == AdType.FreeDiamond)
				{
					// The claim time is kept both in the field, for OnUpdate, and in saved data,
					// for the next opening and the daily limit.
					freeDiamondTime = System.DateTime.Now;
					GameEntry.PersistentData.SetFreeDiamondTime();
					var gotTimes = GameEntry.PersistentData.GotFreeDiamondTimes();
					GameEntry.PersistentData.SetGotFreeDiamondTimes(gotTimes + 1);

					CounterDownTime = new System.DateTime(2000, 1, 1);
					CounterDownTime = CounterDownTime.AddSeconds(cdTime);

					// The push task takes milliseconds: a cdTime of 14400 seconds becomes
					// 14,400,000.
					manager.SetupFreePushTask(cdTime * 1000);

					CDText.text = CounterDownTime.ToString("HH:mm:ss");

					FreeDiamondPanel.gameObject.SetActive(false);
					CDPanel.SetActive(true);
					FreeDiamondButton.interactable = false;

					var data = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Shop_FreeDiamonds_Quantity");
					PlaySound(Constant.Sound.GotDiamond);
					AddDiamond(int.Parse(data.Value));
					UIExtension.OpenUIForm(GameEntry.UI, UIFormId.TipMessageForm, new ObjectPair(false, int.Parse(data.Value)));

					manager.RAdSource.source = "freeGems";
					manager.RAdSource.level = GameEntry.PersistentData.GetPlayerLevel();
					manager.SendEvent(SDKStatisticsEventType.RewardAd);

					// This may turn the button back on, but OnUpdate disables it again on the next
					// frame while the cooldown runs.
					UpdateFreeDiamondPanel();
				}
			}
		}

		/// <summary>
		/// The Android back button closes the shop the same way the close button does, without the
		/// click sound.
		/// </summary>
		protected override void AndroidBackButtonClicked()
		{
			base.AndroidBackButtonClicked();
			
			Close();
		}
    }
}
