using System.Runtime.CompilerServices;
using UnityEngine;

namespace ProductModel
{
	// Base of all Product types
	public class ItemBase
	{
		public int id;
		public string name;
		public string description;
	}

	// Type of product that is consumable
	// id = bag id for this project, 
	// name = name as will be searched, 
	// cost = cost to buu with in game money, 
	// amount = amount that has been bought by the user, 
	// isConsumable = info for the developer
	[System.Serializable]
	public class Item : ItemBase
	{
		[HideInInspector]
		public bool isConsumable;
		public int cost;
		
		public int Amount {
			get { 
				AntiHackInt tmp = new AntiHackInt("_amount" + name);
				tmp.LoadFromPrefs();
				return tmp.p_value;
			}
			set { 
				AntiHackInt tmp = new AntiHackInt("_amount" + name){p_value=value};
				tmp.SaveToPrefs();
			}
		}
	}

	// Type of product that can be bought to level up
	// id = bag id for this project,
	// name = name as will be searched,
	// costs = cost of each level by index,
	// numberOfLevels = total number of available levels,
	// modifiers = value of the change of a level (speed, jumps etc...),
	// description = descriiption,
	// level = current level the user has
	[System.Serializable]
	public class ItemLeveled : ItemBase
	{
		public int[] costs;
		public float[] modifiers;
		public int numberOfLevels = 1;

		[HideInInspector]
		public int Level {
			get { 
				AntiHackInt tmp = new AntiHackInt("_level" + name);
				tmp.LoadFromPrefs();
				return tmp.p_value;
			}
			set {
				AntiHackInt tmp = new AntiHackInt("_level" + name){p_value=value};
				tmp.SaveToPrefs();
			}
		}
	}
}
