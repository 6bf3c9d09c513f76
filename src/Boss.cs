/*
 * Customer entity that adds up the value of the drinks it receives toward a challenge target and
 * announces when it reaches that target. OnShow resets the total, attaches the entity to its
 * parent and plays the entry tween. GotABottle adds each drink and fires ChallengeFinished. OnHide
 * rewinds the tweens for the next show.
 */
using DG.Tweening;
using System.Linq;
using GameFramework;
using GameFramework.Entity;
using GameFramework.Event;
using UnityEngine;

using GameFramework.DataTable;
using System.Globalization;


namespace SynoMex
{
    public class Boss : Person
    {
        DRChallenge Challenge;
        private BigInteger gotValue;

        public Boss()
        {
        }

        protected override void OnShow(object userData)
        {
            base.OnShow(userData);

            // Reset on every show, so a reused entity starts the challenge from zero.
            gotValue = 0;

            BossData data = (BossData)userData;

            Challenge = data.DRChallenge;

            GameEntry.Entity.AttachEntity(Id, data.ParentId);

            var customerEvent = ReferencePool.Acquire<CustomerReadyEvent>();
            GameEntry.Event.Fire(this, customerEvent);

            DOTweenAnimation doTween = base.GetComponentsInChildren<DOTweenAnimation>().FirstOrDefault(p => p.id == "VIP_In");
            doTween.DORestartById("VIP_In");
        }

        public override void GotABottle(DRDrink drink, bool isGolden)
        {
            if (isGolden)
            {
                // This default applies when the param table has no "GoldenDrink" row.
                var multiplier = (decimal)2;
                var dataParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "GoldenDrink");
                if (dataParam != null)
                {
                    multiplier = decimal.Parse(dataParam.Value, CultureInfo.InvariantCulture);
                }
                // The multiplier is scaled to thousandths so it can multiply an integer price.
                // With multiplier 2.5 and price 40, 2500 * 40 / 1000 adds 100.
                gotValue += (BigInteger)(long)((int)(multiplier * 1000)) * drink.DrinkPrice() / 1000;
            }
            else
            {
                gotValue += drink.DrinkPrice();
            }

            // Checked after every bottle, so once the target is met, each further bottle fires the
            // event again.
            if (gotValue >= Challenge.Target)
            {
                CommonEvent commonEvent = ReferencePool.Acquire<CommonEvent>();
                commonEvent.EventType = CommonEventType.ChallengeFinished;
                GameEntry.Event.Fire(this, commonEvent);
            }
        }

        public override bool IsBoss()
        {
            return true;
        }
        public override bool GotEnough()
        {
            return gotValue >= Challenge.Target;
        }
        protected override void OnHide(object userData)
        {
            base.OnHide(userData);
            // Rewinding every tween returns the entity to its starting pose, so the next OnShow
            // plays VIP_In from the beginning.
            var dots = base.GetComponentsInChildren<DOTweenAnimation>();
            foreach (var item in dots)
            {
                item.DORewind();
            }
        }

    }
}
