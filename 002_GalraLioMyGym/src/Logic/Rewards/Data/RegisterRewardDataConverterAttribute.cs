/*
 * Marks a converter class for RewardDataFactory to find and create by reflection.
 */
using System;

namespace GalraLio.MyGym.Logic.Rewards.Data
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterRewardDataConverterAttribute : Attribute { }
}
