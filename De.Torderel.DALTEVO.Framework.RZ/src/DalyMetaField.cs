/*
 * A mutable record describing one field: the Kzf it belongs to, its length, an optional position
 * within that Kzf, its data source, the NbWerteAddieren setting, an optional Nk value and an
 * optional format reference.
 */
using De.Torderel.DALTEVO.Framework.RZ;
using De.Torderel.DALTEVO.Framework.Utils;
using System;

namespace De.Torderel.DALTEVO.Framework.RZ
{
	public class DalyMetaField
	{
		String _kzf;

		public String Kzf
		{
			get { return _kzf; }
			set { _kzf = value; }
		}
		int _length;

		public int Length
		{
			get { return _length; }
			set { _length = value; }
		}
		/// <summary>
		/// Nullable, so null means no position was given, whereas Length falls back to 0.
		/// </summary>
		int? posInKzf;

		public int? PosInKzf
		{
			get { return posInKzf; }
			set { posInKzf = value; }
		}
		String _datasource;

		public String Datasource
		{
			get { return _datasource; }
			set { _datasource = value; }
		}
		String _nbWerteAddieren;

		public String NbWerteAddieren
		{
			get { return _nbWerteAddieren; }
			set { _nbWerteAddieren = value; }
		}

		/// <summary>
		/// Null means no Nk value was given. This is kept apart from an explicit 0.
		/// </summary>
		int? _nk;

		public int? Nk
		{
			get { return _nk; }
			set { _nk = value; }
		}
		int? _refFormatId;

		public int? RefFormatId
		{
			get { return _refFormatId; }
			set { _refFormatId = value; }
		}
	}
}
