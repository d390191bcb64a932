using UnityEngine;

namespace GardeVik.Rendering
{
	/// <summary>
	/// This struct allows you to easily cache shader property IDs in your classes.
	/// </summary>
	public struct ShaderProperty
	{
		string            propName;
		bool              propSet;
		int               propID;

		public ShaderProperty(string propName)
		{
			this.propName   = propName;
			this.propID     = 0;
			this.propSet    = false;
		}

		public int ID
		{
			get
			{
				if (propSet == false)
				{
					propID  = Shader.PropertyToID(propName);
					propSet = true;
				}

				return propID;
			}
		}
	}
}
