/*
 * Defines the SportAgencyData save component: sell slots, buy slots and a refresh timer for the
 * buy slots. InitDefaultItems builds ten sell slots, of which the first two are Open and the rest
 * BuyMore, and four buy slots. It then calls RefreshBuySlots, which marks each buy slot unsold,
 * randomizes it through RandomizeBuySlot and restarts timerBuySlots with 4 * 3600.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GalraLio.MyGym.Data.SportAgency;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.SportAgency;
using Random = UnityEngine.Random;


namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("SportAgencyData")]
    public class SportAgencySaveModel : IComponentSave
    {
        public List<SportAgencySellSlot> slotsSell = new List<SportAgencySellSlot>();

        public List<SportAgencyBuySlot> slotsBuy = new List<SportAgencyBuySlot>();

        public TimerFloat timerBuySlots;

        /// <summary>
        /// Expects both lists to be empty, because new slots are appended while slotsSell[i]
        /// addresses by position from 0.
        /// </summary>
        public void InitDefaultItems(GenerateRandomName generateRandomName,
            Dictionary<SportsmanType, SportsmanData> members)
        {
            for (int i = 0; i < 10; ++i)
            {
                slotsSell.Add(new SportAgencySellSlot());
                slotsSell[i].state = i < 2 ? SportAgencySellSlot.State.Open : SportAgencySellSlot.State.BuyMore;
            }

            int slotsBuyAmount = 4;
            for (int i = 0; i < slotsBuyAmount; ++i)
            {
                slotsBuy.Add(new SportAgencyBuySlot());
            }

            RefreshBuySlots(generateRandomName, members);
        }

        public void RefreshBuySlots(GenerateRandomName generateRandomName, Dictionary<SportsmanType, SportsmanData> members)
        {
            for (int i = 0; i < slotsBuy.Count; ++i)
            {
                slotsBuy[i].isSold = false;
                RandomizeBuySlot(i, generateRandomName, members);
            }

            timerBuySlots = new TimerFloat(4 * 3600);
        }

        public void RandomizeBuySlot(int idx, GenerateRandomName generateRandomName,
            Dictionary<SportsmanType, SportsmanData> members)
        {
            // This is called on each randomization, before the type is drawn.
            SportAgencyRndSlots.Init(members);

            if (idx < slotsBuy.Count)
            {
                SportAgencyBuySlot slot = slotsBuy[idx];
                slot.type = SportAgencyRndSlots.GetRndType();
                // The integer Random.Range excludes its maximum, so it yields 0 or 1.
                slot.gender = (PersonAppearance.Gender) Random.Range(0, 2);
                slot.name = generateRandomName(slot.gender, true);
                // The price is the type's base coins times a random factor from 2.8 to 4.2,
                // rounded up. For example, 100 × 3.001 = 300.1 gives 301.
                int priceAmount = Mathf.CeilToInt(DataTables.instance.sportsmen[slot.type].coins * Random.Range(2.8f, 4.2f));
                slot.cost = new Cost(Cost.CostType.CoinsOnly, priceAmount, 0);
            }
            else
            {
                // An index at or past the end only logs, and leaves every slot unchanged.
                Debug.LogError("RandomizeBuySlot : wrong idx");
            }
        }
    }
}
