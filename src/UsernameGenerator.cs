/*
 * Builds random player-style names by joining entries drawn from static word lists with Unity's
 * global Random generator. RandomUsername joins a noun with either a suffix or a prefix and then
 * appends a two-digit number. RandomUsernameOld joins a prefix, a noun and a suffix, where the
 * prefix and suffix may be empty, and sometimes adds an extra tail. Both take an optional nonzero
 * seed that reseeds the shared generator, so the same seed repeats a name but also changes later
 * random draws elsewhere. AnalyzeWordList checks a list for lowercase initials and duplicates, and
 * logs its longest entry.
 */
using UnityEngine;
using System.Collections;

public class UsernameGenerator : MonoBehaviour {
	/// <summary>
	/// The empty first entry lets a draw from this list add no prefix at all; _suffix1 does the
	/// same for suffixes.
	/// </summary>
	static string[] _prefix1 = {"", "Beautiful", "Giant", "Tiny", "Rainbow", "Marvellous", "Stupid", "Gorgeous", "Royal", "Mexican", "Mighty", "Magic", "Old", "Pink", "Blue", "Fabulous", "Incredible", "Ugly", "Awesome", "Fantastic", "Prodigious", "Cute", "Space-", "Fire", "Dark", "SuperDuper", "XxX_", "New", "Fat", "Giant", "Dead", "Reversed", "The", "Mean", "Crazy", "Gifted", "Legendary", "Flying", "Fake", "GlutenFree", "Zombie", "Kind", "Mutated", "Impulsive", "Dangerous", "Sick", "Holy", "French", "Tough", "Electro-", "Hashtag", "Wonderful", "Dehydrated", "Famous", "Forgotten", "GM", "Emotional", "Asthmatic", "Terrific", "Lord", "Violent" };
	
	static string[] _prefixBis = { "Beautiful", "Giant", "Tiny", "Rainbow", "Marvellous", "Stupid", "Gorgeous", "Royal", "Mexican", "Mighty", "Magic", "Old", "Pink", "Blue", "Fabulous", "Incredible", "Ugly", "Awesome", "Fantastic", "Prodigious", "Cute", "Space-", "Fire", "Dark", "SuperDuper", "New", "Fat", "Dead", "Reversed", "The", "Mean", "Crazy", "Gifted", "Legendary", "Fake", "GlutenFree", "Zombie", "Kind", "Mutated", "Impulsive", "Dangerous", "Sick", "Holy", "French", "Tough", "Electro-", "Hashtag", "Wonderful", "Dehydrated", "Famous", "Forgotten", "Cool", "Emotional", "Asthmatic", "Terrific", "Lord", "Violent", "Flying", "Smooth", "Super", "Awful", "Dirty", "Filthy", "Delicate", "Huge", "Jumpy", "Amazing", "Naked", "Invincible", "Classy", "Original", "Unknown", "Homeless", "Fanatical", "Odd", "Selfish", "Scary", "Vulgar", "Sad", "Afraid", "Attractive", "Proud", "Mega", "Swag" };
	static string[] _noun1 = {"Lion", "Snake", "Penguin", "Worm", "Kitty", "Hamster", "Wolf", "Spider", "Monkey", "Elephant", "Tortoise", "Chicken", "Frog", "Seal", "Girafe", "Lizard", "Coyote", "Tiger", "Shark", "Duck", "Dragon", "Caribou", "Whale", "Witch", "Wizard", "Kangaroo", "Soldier", "Fairy", "Johnny", "Kevin", "Lady", "Lollipop", "Poney", "Cupcake", "Carot", "Potato", "Burger", "Cookie", "Butterfly", "Baguette", "Unicorn", "Croissant", "BrieAnna", "Neighbor", "Pineapple", "Dress", "Ghost", "Cloud", "Waffle", "Sponge", "Panda", "Dinosaur", "Fish", "Platypus", "ManBearPig", "Soda", "Dove", "Pigeon", "Shampoo" };
	
	static string[] _nounBis = { "Lion", "Snake", "Penguin", "Worm", "Kitty", "Hamster", "Wolf", "Spider", "Monkey", "Elephant", "Tortoise", "Chicken", "Frog", "Seal", "Girafe", "Lizard", "Coyote", "Tiger", "Shark", "Duck", "Dragon", "Caribou", "Whale", "Witch", "Wizard", "Kangaroo", "Soldier", "Fairy", "Johnny", "Kevin", "Lady", "Lollipop", "Poney", "Cupcake", "Carot", "Potato", "Burger", "Cookie", "Butterfly", "Baguette", "Unicorn", "Croissant", "BrieAnna", "Neighbor", "Pineapple", "Dress", "Ghost", "Cloud", "Waffle", "Sponge", "Panda", "Dinosaur", "Fish", "Platypus", "ManBearPig", "Soda", "Dove", "Pigeon", "Shampoo", "Jordan", "Curry", "LeBron", "Bryant", "Johnson", "Bird", "Rose", "Gasol", "Howard", "Durant", "Lin", "Ming", "Truth", "Cyclop", "Criminal", "Daddy", "Kid", "Veteran", "Bimbo", "Brunette", "Noob", "Geek", "Pony", "Dictator", "Newbie", "Frenchman", "Helix" };
	
	static string[] _suffix1 = {"", "OnACub", "FromSpace", "OnFire", "Juggler", "Internee", "Eater", "Killer", "Tamer", "LovesFrance", "Derp", "FromMexico", "FromParis", "Statue", "Painter", "Leader", "Scientist", "Knight", "Stealer", "AndFriends", "Friend", "Crew", "Rules", "Ruler", "Explorer", "Master", "Sensei", "San", "Sama", "Kun", "-Johnny", "-Michael", "FromTheMoon", "Family", "Stuff", "AndStuff", "-man", "-woman", "Girl", "Boy", "Fighter", "Lover", "Legend", "Hybrid", "Robot", "Cyborg", "FromTheFuture", "Doctor", "Collector", "_C-137", "Forever", "Breeder", "PraisesTheHelix", "GlobeTrotters", "mon" };
	/// <summary>
	/// Only RandomUsernameOld reads this list, as an alternative to a numeric tail.
	/// </summary>
	static string[] _suffix2 = {"TheMovie", "VR", ".com", "<3", "_lol", "Fan", "WTF", "FTW", "IsCool", "_XxX"};

	static string[] _suffixBis = { "OnACub", "FromSpace", "OnFire", "Internee", "Eater", "Killer", "Tamer", "Derp", "FromMexico", "FromParis", "Statue", "Painter", "Leader", "Scientist", "Knight", "Stealer", "AndFriends", "Friend", "Crew", "Rules", "Ruler", "Master", "Sensei", "San", "Sama", "Kun", "-Johnny", "-Michael", "FromTheMoon", "Family", "Girl", "Boy", "Fighter", "Lover", "Legend", "Hybrid", "Robot", "Cyborg", "Doctor", "Collector", "Forever", "Breeder", "mon", "InLove", "-Dude", "DeLaMuerta" };

	// Use this for initialization
	void Start() {
	}



	/// <summary>
	/// A non-empty entry is reported when its first character is unchanged by lowercasing, so
	/// entries that start with a digit or a symbol such as "_" are flagged as well.
	/// </summary>
	static void AnalyzeWordList( string[] list_ ) {
		int l = 0;
		System.Collections.Generic.Stack<string> s = new System.Collections.Generic.Stack<string>();
		for (int i=0; i<list_.Length; i++) {
			if( list_[i].Length > 0 ) {
				if( list_[i][0].ToString().ToLower() == list_[i][0].ToString() ) {
					UnityEngine.Debug.LogError("Missing uppercase in "+list_[i]);
				}
			}
			// Entries are trimmed and lowercased before they are compared, so "Lion" and " lion"
			// count as duplicates.
			s.Push( list_[i].Trim().ToLower() );
		}
		while( s.Count > 0 ) {
			string str = s.Pop();
			if( str.Length > l ) {
				l = str.Length;
			}
			// Each popped entry is compared with the entries still on the stack, so a value that
			// appears n times is reported n−1 times. The check is quadratic in the list length.
			if( s.Contains(str) ) {
				UnityEngine.Debug.LogError(str+" est un doublon.");
			}
		}
		// l holds the longest trimmed entry length and stays 0 for an empty list.
		UnityEngine.Debug.Log("Max length = "+l);
	}
	
	public static string RandomUsername( int seed_ = 0 ) {
		// Zero keeps the generator's current state instead of reseeding it.
		if( seed_ != 0 ) {
			Random.seed = seed_;
		}

		// Random.Range with int arguments excludes the upper bound, so every index falls between 0
		// and Length−1.
		string pseudo = _nounBis[ Random.Range(0, _nounBis.Length) ];
		// About 30% of names get a suffix after the noun and the rest get a prefix before it,
		// never both. For example, noun "Panda" with a value of 0.5 and prefix "Cute" gives
		// "CutePanda".
		if( Random.value < 0.3f ) {
			pseudo += _suffixBis[Random.Range(0, _suffixBis.Length )];
		} else {
			pseudo = _prefixBis[Random.Range(0, _prefixBis.Length )]+pseudo;
		}
		// The int overload returns a value from 10 to 98, so the tail is always two digits,
		// turning "CutePanda" into, for example, "CutePanda42".
		pseudo += Random.Range(10, 99);
		
		return pseudo;
	}

	public static string RandomUsernameOld( int seed_ = 0 ) {
		if( seed_ != 0 ) {
			Random.seed = seed_;
		}
		string pseudo = _prefix1[Random.Range(0, _prefix1.Length )];
		string n1 = _noun1[Random.Range(0, _noun1.Length )];
		string s1 = _suffix1[Random.Range(0, _suffix1.Length )];
		string s2 = "";
		float p = Random.value;
		// A p below 2/24 (about 8.3%) gives a numeric tail from 10 to 98. A p from 2/24 up to just
		// below 4/24 gives a _suffix2 entry, and the remaining 20/24 gives no tail.
		if( p < 2f/24f ) {
			s2 = Random.Range(10, 99).ToString();
		} else if( p < 4f/24f ) {
			s2 = _suffix2[Random.Range(0, _suffix2.Length )];
		}
		// pseudo, s1 and s2 can each be empty, so the shortest result is a bare noun such as
		// "Lion".
		pseudo = pseudo+n1+s1+s2;
		
		return pseudo ;
	}
}
