/*
 * Declares a concrete, serializable dictionary type with Class keys and float values.
 */
using Kingdom.Run.Villager.Class;
using System;

namespace Kingdom.Application.Generic
{
	[Serializable]
	public class ClassFloatDictionary : Framework.UnitySerializedDictionary<Class, float>
	{
	}
}
