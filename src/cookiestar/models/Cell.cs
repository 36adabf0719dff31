/*
 * Describes one board cell by a type code string and an optional scene object, and marks plate and
 * platex2 cells as removable. canRemove is computed only in the constructors that take a type, or
 * when SetCanRemove is called. SetCellType alone does not recompute it, and SetCanRemove can set
 * it true but never back to false.
 */
using System;
using UnityEngine;

namespace cookiestar.models
{	
	public class Cell 
	{
		public static readonly string normal = "0000";
        public static readonly string vacancy = "1300";

        public static readonly string plate = "10";
        public static readonly string platex2 = "20";
		
		private string type = normal;
		private bool canRemove = false;
		private GameObject obj;
		
		public Cell ()
		{
		}
		
		public Cell (string type)
		{
			// A null type keeps the default normal, and canRemove stays false.
			if (type != null) {
				this.type = type;
                SetCanRemove();
			}
		}

		public Cell (GameObject obj, string type)
		{
			if (obj != null) {
				this.obj = obj;
			}
			if (type != null) {
				this.type = type;
                SetCanRemove();
			}
		}
        
		public GameObject GetGameObject ()
		{
			return obj != null ? obj : null;
		}
		
		public void SetCellType (string type)
		{
			this.type = type;
		}
		
		public string GetCellType ()
		{
			return type;
		}
        public void SetCanRemove()
        {
            if (type.Equals(plate) || type.Equals(platex2))
                canRemove = true;
        }

        public bool GetCanRemove()
        {
            return canRemove;
        }
	}

}
