/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using strange.extensions.context.api;
using strange.extensions.context.impl;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange;
using UnityEngine;

namespace GalraLio.MyGym.Logic.FacadesBase
{
	public class BaseLogicNested
	{
	    public BaseLogicNested()
	    {
	    }
	}
}
