/*
 * Names the content packs and maps each one to a PackInfo holding a numeric index and a name
 * string. The map is built on first access. GetElementByIndex searches it linearly by index, and
 * PacksNumber counts its entries. None has no entry, so it is neither counted nor returned for any
 * valid index.
 */
using System.Collections.Generic;

public static class PacksManager{

	public enum NamesEnum{
		None = 0,
		_01_Na_doroge = 1,
		_02_Na_stroike = 2,
		_03_Na_slugbe = 3,
		_04_Transport = 4,
		_05_Na_vode = 5,
		_06_V_vozduhe = 6,
		_07_Promo = 7
	}

	public static PacksManager.NamesEnum defaultPack = PacksManager.NamesEnum._01_Na_doroge;
	public static PacksManager.NamesEnum FreePack{
		get{
			return PacksManager.NamesEnum._01_Na_doroge;
		}
	}

	/// <summary>
	/// Equals the index given to _07_Promo in the dictionary below.
	/// </summary>
	public static int promoPackStartIndex = 7;

	public class PackInfo{
		public int index;
		public string name;
		public PackInfo(int i, string n){
			index = i;
			name = n;
		}
	}

	private static Dictionary<NamesEnum, PackInfo> _namesDictionary;
	public static Dictionary<NamesEnum, PackInfo> NamesDictionary{
		get{
			if(_namesDictionary == null){
				_namesDictionary = new Dictionary<NamesEnum, PackInfo>();
				_namesDictionary.Add(NamesEnum._01_Na_doroge, new PackInfo(1, "01_Na_doroge"));
				_namesDictionary.Add(NamesEnum._02_Na_stroike, new PackInfo(2, "02_Na_stroike"));
				_namesDictionary.Add(NamesEnum._03_Na_slugbe, new PackInfo(3, "03_Na_slugbe"));
				_namesDictionary.Add(NamesEnum._04_Transport, new PackInfo(4, "04_Transport"));
				_namesDictionary.Add(NamesEnum._05_Na_vode, new PackInfo(5, "05_Na_vode"));
				_namesDictionary.Add(NamesEnum._06_V_vozduhe, new PackInfo(6, "06_V_vozduhe"));
				_namesDictionary.Add(NamesEnum._07_Promo, new PackInfo(7, "07_Promo"));
			}
			return _namesDictionary;
		}
	}

	/// <summary>
	/// Passing 4 returns _04_Transport; 0 or 8 returns None, because no PackInfo has those indexes.
	/// </summary>
	public static NamesEnum GetElementByIndex(int index){
		foreach(var p in NamesDictionary){
			if(p.Value.index == index){
				return p.Key;
			}
		}
		return NamesEnum.None;
	}

	public static int PacksNumber{
		get{
			// Seven, one per named pack.
			return NamesDictionary.Count;
		}
	}
}
