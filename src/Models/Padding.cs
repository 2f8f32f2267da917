/*
 * Immutable four-sided padding value in top, right, bottom, left order, with exact equality,
 * scaling by a number and a text form that Parse reads back.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace CardCreator.Models
{
	/// <summary>
	/// Padding value struct. Encapsulates Top, Right, Bottom and Left real values.
	/// </summary>
	[Serializable]
	public struct Padding
	{

		#region Properties
		public float Top { get; private set; }
		public float Right { get; private set; }
		public float Bottom { get; private set; }
		public float Left { get; private set; }
		#endregion /Properties


		#region Constructors
		/// <summary>
		/// Creates a Padding struct. Set's each value.
		/// </summary>
		/// <param name="top">Top value.</param>
		/// <param name="right">Right value.</param>
		/// <param name="bottom">Bottom value.</param>
		/// <param name="left">Left value.</param>
		public Padding( float top, float right, float bottom, float left )
		{
			Top = top;
			Right = right;
			Bottom = bottom;
			Left = left;
		}
		#endregion /Constructors


		#region Operators
		/// <summary>
		/// Compares each side with exact float equality; Equals gives the same result.
		/// </summary>
		public static bool operator ==(Padding own, Padding other)
		{
			return own.Top == other.Top &&
				own.Right == other.Right &&
				own.Bottom == other.Bottom &&
				own.Left == other.Left;
		}

		public static bool operator !=(Padding own, Padding other)
		{
			return !(own == other);
		}

		/// <summary>
		/// Scales every side by the same factor, e.g. (2, 4, 2, 4) * 0.5 gives (1, 2, 1, 2).
		/// </summary>
		public static Padding operator * (Padding padding, float scalar)
		{
			var result = new Padding( 
				padding.Top * scalar,
				padding.Right * scalar,
				padding.Bottom * scalar,
				padding.Left * scalar
			);

			return result;
		}

		/// <summary>
		/// Dividing by zero follows float rules and gives infinities or NaN rather than throwing.
		/// </summary>
		public static Padding operator / (Padding padding, float scalar)
		{
			var result = new Padding( 
				padding.Top / scalar,
				padding.Right / scalar,
				padding.Bottom / scalar,
				padding.Left / scalar
			);

			return result;
		}
		#endregion /Operators

		#region Static Methods
		/// <summary>
		/// Brackets, commas and spaces all separate values, so "(1, 2, 3, 4)" and "1,2,3,4" both
		/// parse to the same padding.
		/// </summary>
		static char[] SplitCharacters = new char[] { '(', ',', ' ', ')' };

		public static Padding Parse(string value)
		{
			var padding = new Padding();
			var parameters = value.Split( SplitCharacters, StringSplitOptions.RemoveEmptyEntries );

			// Any other count, such as three values, returns the default padding with every side
			// zero; a non-numeric part makes float.Parse throw.
			if ( parameters.Length == 4 )
			{
				padding = new Padding( 
					float.Parse( parameters[0], CultureInfo.InvariantCulture ),
					float.Parse( parameters[1], CultureInfo.InvariantCulture ),
					float.Parse( parameters[2], CultureInfo.InvariantCulture ),
					float.Parse( parameters[3], CultureInfo.InvariantCulture )
				);
			}

			return padding;
		}
		#endregion /Static Methods


		public override bool Equals( object obj )
		{
			if( obj == null )
			{
				return false;
			}

			if( ReferenceEquals( this, obj ) )
			{
				return true;
			}

			// Only a boxed Padding can compare equal.
			if( obj.GetType() != typeof( Padding ) )
			{
				return false;
			}

			return IsEqual ( (Padding)obj );
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Multiplies and xors each side's hash into the running value, so paddings that
				// are equal side by side hash alike, and side order matters.
				int hash = (int)2166136261;
				hash = (hash * 16777619) ^ Top.GetHashCode();
				hash = (hash * 16777619) ^ Right.GetHashCode();
				hash = (hash * 16777619) ^ Bottom.GetHashCode();
				hash = (hash * 16777619) ^ Left.GetHashCode();
				return hash;
			}
		}

		override public string ToString()
		{
			// Invariant culture keeps the decimal point a dot, matching the invariant parsing in
			// Parse.
			return string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}", Top, Right, Bottom, Left);
		}

		private bool IsEqual(Padding other)
		{
			return Top == other.Top &&
				Right == other.Right &&
				Bottom == other.Bottom &&
				Left == other.Left;
		}
	} // End struct
} // End namespace
