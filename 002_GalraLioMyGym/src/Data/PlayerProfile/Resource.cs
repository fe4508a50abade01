/*
 * An immutable value that pairs a storable type with an amount and is exposed through IResource
 * and IHasAmount. The private setters fix both values at construction.
 */
using UnityEngine;
using System;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Data.PlayerProfile
{
	public struct Resource : IResource, IHasAmount
	{
		public StorableType Type { get; private set; }

		public int Amount { get; private set; }

		public Resource(StorableType type, int amount)
		{
			this.Type = type;
			this.Amount = amount;
		}
	}
}
