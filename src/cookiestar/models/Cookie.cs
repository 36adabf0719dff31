/*
 * Models one board piece: a type string, an optional scene object, cached positions and flags for
 * swap, drop, eat, selection, explosion, movement and hint. Only the parameterless constructor and
 * the object-plus-non-null-type constructor run SetProperties, which can only clear capabilities.
 * A Cookie built from a type string alone therefore keeps all three capabilities true. The Check
 * methods compare type by string equality against the static constants.
 */
using UnityEngine;

namespace cookiestar.models
{
	/// <summary>
	/// Object resolves to UnityEngine.Object here, since System is not imported.
	/// </summary>
	public class Cookie:Object
	{		
		public static readonly string normal = "0000";
		public static readonly string boom = "boom";
        public static readonly string autoBoom = "autoBoom";
		public static readonly string thunder = "thunder";
		public static readonly string h_thunder = "h_thunder";
		public static readonly string h_autoThunder = "h_autoThunder";
		public static readonly string v_thunder = "v_thunder";
		public static readonly string v_autoThunder = "v_autoThunder";
		public static readonly string magic = "magic";
        public static readonly string autoMagic = "autoMagic";
		public static readonly string fruit = "fruit";
		public static readonly string time = "time";		
		public static readonly string scorex2 = "scorex2";	
        public static readonly string gift = "gift";		
		public static readonly string animal = "animal";	
        public static readonly string cookie = "cookie";	
		/// <summary>
		/// The chocolate types use numeric codes; IsChocolate and CheckLocked both test for these
		/// two.
		/// </summary>
		public static readonly string chocolate = "14";	
		public static readonly string chocolatex2 = "17";
		
		private string type = normal;
		private string created = normal;
		private GameObject obj;
		private Vector3 localPosition;
        private Vector3 position;
        private Vector3 localPositionToMerge;
		private bool selected = false;
		private bool disableSelect = false;
		
		private bool canSwap = true;
		private bool canDrop = true;
		private bool canEat = true;
		private bool canDestroy = true;
		private bool exploded = false;
        private bool isMoving = false;
        public bool isBoucing = false;
        private bool isHint = false;
		
		/// <summary>
		/// obj is null here, so SetProperties clears swap, eat and drop; selected starts true.
		/// </summary>
		public Cookie () 
		{
			selected = true;
			SetProperties ();
		}
		
		/// <summary>
		/// Skips SetProperties, so canSwap, canDrop and canEat stay true even for a chocolate type.
		/// </summary>
		public Cookie (string type)
		{
			this.type = type;
			selected = true;
		}
		
		public Cookie (GameObject obj)
		{
			if (obj != null)
				this.obj = obj;
		}
		
		public Cookie (GameObject obj, string type)
		{			
			if (obj != null)
				this.obj = obj;
			
			if (type != null) {
				this.type = type;
				SetProperties ();
			}
		}
		
		/// <summary>
		/// Only ever sets flags to false, so calling it after SetItemType cannot restore a
		/// capability. A cookie, gift or animal type keeps swap and drop but loses eat. A missing
		/// obj disables all three whatever the type.
		/// </summary>
		public void SetProperties()
		{
		
			if (type.Equals (chocolate) || type.Equals (chocolatex2) || obj == null) {
				canSwap = false;
				canEat = false;
				canDrop = false;
			} else if (type.Equals (cookie) || type.Equals (gift) || type.Equals (animal)) {
				canEat = false;
			}
		}
		
		public void ResetProperties()
		{
			disableSelect = false;
		}
		
		public bool IsChocolate()
		{
			return type.Equals (chocolate) || type.Equals (chocolatex2);
		}
		
		public bool GetCanSwap ()
		{
			return canSwap;
		}
		
		public bool GetCanDrop ()
		{
			return canDrop;
		}
		
		public bool GetCanEat ()
		{
			return canEat;
		}
		
		public bool GetCanDestroy ()
		{
			return canDestroy;
		}
		
		/// <summary>
		/// Also copies the object's current world position into position, so GetPosition reflects
		/// where it stood at the last selection change.
		/// </summary>
		public void SetSelected (bool val)
		{
			selected = val;
			if (obj != null)
				SetPosition (obj.transform.position);
		}
		
		public bool GetSelected ()
		{
			return selected;
		}
		
		public void SetExploded (bool val)
		{
			exploded = val;
		}
		
		public bool GetExploded ()
		{
			return exploded;
		}
		
		/// <summary>
		/// A null type is ignored, and the capability flags are not recomputed.
		/// </summary>
		public void SetItemType (string type)
		{
			if (type != null)
				this.type = type;
		}
		
		public string GetItemType ()
		{
			return type;
		}
		
		public void SetCreated (string val)
		{
			created = val;
		}
		
		public string GetCreated()
		{
			return created;
		}
		
		public GameObject GetGameObject ()
		{
			return obj;
		}
        
		/// <summary>
		/// Rounds each component to the nearest integer, with halves going to the even integer. For
		/// example, (2.6, -0.4, 2.5) becomes (3, 0, 2).
		/// </summary>
		public void SetLocalPostion (Vector3 position)
		{	
			localPosition = new Vector3 (Mathf.RoundToInt (position.x), Mathf.RoundToInt (position.y),  Mathf.RoundToInt (position.z));
		}
		
		public Vector3 GetLocalPostion ()
		{
			return localPosition;
		}
        
		public void SetPosition (Vector3 position)
		{			
			this.position = position;
		}
		
		public Vector3 GetPosition ()
		{
			return position;
		}        
        
		public void SetLocalPositionToMerge (Vector3 position)
		{
			this.localPositionToMerge = position;
		}
		
		public Vector3 GetLocalPositionToMerge ()
		{
			return localPositionToMerge;
		}
		
		/// <summary>
		/// Returns the literal string "null", not a null reference, when there is no object.
		/// </summary>
		public string GetGameObjectTagName ()
		{
			return obj != null ? obj.tag : "null";
		}

        public bool CheckMagic()
        {
            return type.Equals(Cookie.magic);
        }
        public bool CheckAutoMagic()
        {
            return type.Equals(Cookie.autoMagic);
        }

		/// <summary>
		/// Covers only boom and the two plain thunders; the auto variants and magic have their own
		/// checks.
		/// </summary>
		public bool CheckBooster()
		{
			return CheckBoom () || CheckHorizontalThunder () || CheckVerticalThunder ();
		}
		
		public bool CheckBoom ()
		{
			return type.Equals (Cookie.boom);
		}

        public bool CheckAutoBoom()
        {
            return type.Equals(Cookie.autoBoom);
        }
		
		public bool CheckHorizontalThunder ()
		{
			return type.Equals (Cookie.h_thunder);
		}
		
		public bool CheckVerticalThunder ()
		{
			return type.Equals (Cookie.v_thunder);
		}
		
		public bool CheckHorizontalAutoThunder ()
		{
			return type.Equals (Cookie.h_autoThunder);
		}
		
		public bool CheckVerticalAutoThunder ()
		{
			return type.Equals (Cookie.v_autoThunder);
		}
		
		public bool CheckThunder ()
		{
			return type.Equals (Cookie.h_thunder) || type.Equals (Cookie.v_thunder);
		}
		
		public bool CheckAutoThunder ()
		{
			return type.Equals (Cookie.h_autoThunder) || type.Equals (Cookie.v_autoThunder);
		}
		
		public void DisableSelect (bool val)
		{
			disableSelect = val;
		}
		
		public bool GetDisableSelect ()
		{
			return disableSelect;
		}
		
		/// <summary>
		/// Swaps horizontal and vertical thunder; any other type, including the auto thunders, is
		/// left unchanged.
		/// </summary>
		public void ReverseThunderType()
		{
			if (type.Equals (Cookie.h_thunder))
				type = Cookie.v_thunder;
			else if (type.Equals (Cookie.v_thunder))
				type = Cookie.h_thunder;
		}
		
		public bool CheckLocked()
		{
			return type.Equals (Cookie.chocolate) || type.Equals (Cookie.chocolatex2);
		}

        public bool GetMoving()
        {
            return isMoving;
        }

        public void SetMoving(bool val)
        {
            isMoving = val;
        }

        public bool GetIsHint()
        {
            return isHint;
        }

        public void SetIsHint(bool val)
        {
            isHint = val;
        }

        /// <summary>
        /// Moves the object back to the stored rounded localPosition, undoing any displacement
        /// since SetLocalPostion.
        /// </summary>
        public void ReSetLocalPositionGameObject()
        {
            if (obj != null)
                obj.transform.localPosition = localPosition;
        }
	}
}
