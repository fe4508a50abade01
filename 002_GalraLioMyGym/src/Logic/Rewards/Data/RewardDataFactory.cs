/*
 * Keeps a list of reward converters and uses it to turn rewards into data and back. The
 * constructor scans every loaded assembly for concrete classes that implement the converter
 * interface and carry the registration attribute, creating one instance of each; RegisterConverter
 * can append more later. Each lookup takes the first converter in list order that accepts the
 * object, so list order settles which converter wins when several match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalraLio.MyGym.Logic.Rewards.Data.Converters;

namespace GalraLio.MyGym.Logic.Rewards.Data
{
    public sealed class RewardDataFactory : IRewardDataFactory
    {
        private readonly List<IRewardDataConverter> _converters = new List<IRewardDataConverter>();


        public RewardDataFactory()
        {
            GetRegisters();
        }

        private void GetRegisters()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            var converterType = typeof(IRewardDataConverter);
            var rewardAtt = typeof(RegisterRewardDataConverterAttribute);
            foreach (var assembly in assemblies)
            {
                var types = assembly.GetTypes()
                    .Where(x => !x.IsAbstract)
                    .Where(x => x.GetInterfaces().Contains(converterType));
                foreach (var type in types)
                {
                    // Searching with inherit set to true also picks up subclasses of a marked
                    // converter.
                    if ((RegisterRewardDataConverterAttribute) Attribute.GetCustomAttribute(type, rewardAtt, true)
                        != null)
                    {
                        // Passing true lets a non-public parameterless constructor be used.
                        _converters.Add((IRewardDataConverter) Activator.CreateInstance(type, true));
                    }
                }
            }
        }

        public void RegisterConverter<TReward, TRewardData>(RewardDataConverter<TReward, TRewardData> converter)
            where TReward : Reward
            where TRewardData : RewardData
        {
            _converters.Add(converter);
        }

        public Reward CreateReward(RewardData rewardData)
        {
            try
            {
                // When no converter matches, First throws; the catch logs the type and rethrows
                // the same exception.
                return _converters.First(t => t.CanConvertObject(rewardData)).CreateObject(rewardData);
            }
            catch (Exception e)
            {
                Debug.Log($"Can't find converter for {rewardData.GetType().FullName}, more information: '{e}'");
                throw;
            }
        }

        public RewardData CreateData(Reward reward)
        {
            try
            {
                // Same lookup as CreateReward, but matching on the reward's type instead of the
                // data's.
                return _converters.First(t => t.CanConvertData(reward)).CreateData(reward);
            }
            catch (Exception e)
            {
                Debug.Log($"Can't find converter for {reward.GetType().FullName}, more information: '{e}'");
                throw;
            }
        }
    }
}
