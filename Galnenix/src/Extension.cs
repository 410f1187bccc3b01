using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Galnenix
{
	/// <summary>
	/// A series useful general purpose extension methods.
	/// </summary>
	public static class Extension
	{
		/// <summary>
		/// Clamps a given T type object between the range of a minimum and maximum
		/// </summary>
		/// <returns>Object clamped between the given minimum and maximum</returns>
		/// <param name="value">The object to clamp</param>
		/// <param name="minimum">The lowest value that should be allowed in the value</param>
		/// <param name="maximum">The greatest value that should be allowed in the value</param>
		/// <typeparam name="T">IComparable type object</typeparam>
		public static T Clamp<T>( this T value, T minimum, T maximum ) where T : IComparable<T>
		{
			// The minimum is checked first, so if minimum is greater than maximum, values below
			// the minimum come out as minimum.
			if ( value.CompareTo ( minimum ) < 0 )
			{
				value = minimum;
			}
			else if ( value.CompareTo ( maximum ) > 0 )
			{
				value = maximum;
			}
			return value;
		}

		/// <summary>
		/// Clones a serializable class completely
		/// </summary>
		/// <returns>The deep clone</returns>
		/// <param name="source">The serializable class you would like to deep clone</param>
		public static T Clone<T>( this T source )
		{
			// This checks the static type T, not the runtime type, so a serializable object held
			// in a variable of a non-serializable base type is rejected.
			if ( !typeof ( T ).IsSerializable )
			{
				throw new ArgumentException ( "The type must be serializable.", "source" );
			}

			// A null source returns default(T) only after the serializable check has passed.
			if ( ReferenceEquals ( source, null ) )
			{
				return default(T);
			}

			IFormatter formatter = new BinaryFormatter ();
			Stream stream = new MemoryStream ();
			using ( stream )
			{
				formatter.Serialize ( stream, source );
				// The stream is rewound so that deserialization starts from the first byte
				// written.
				stream.Seek ( 0, SeekOrigin.Begin );
				return (T)formatter.Deserialize ( stream );
			}
		}
	}
}
