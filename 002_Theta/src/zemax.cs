/*
 * Builds an in-memory merit function as a list of operand rows. ZemaxOperand carries one row's
 * type code, two integer and four data fields, a target and a weight. ZemaxMeritFunction stores
 * copies of operands in a fixed array of 2048 slots addressed from 1. Rows can be replaced or
 * appended in order, but not added with gaps.
 */
using System;
using System.Text.RegularExpressions;

namespace Theta
{
	public class ZemaxOperand
	{
		private string operandType;
		private int int1;
		private int int2;
		private double data1;
		private double data2;
		private double data3;
		private double data4;
		private double target;
		private double weight;

		public ZemaxOperand()
		{
		}

		/// <summary>
		/// Copies the fields directly, so a null OperandType is copied without passing through the
		/// uppercasing setter.
		/// </summary>
		public ZemaxOperand(Theta.ZemaxOperand original)
		{
			operandType = original.OperandType;
			int1 = original.Int1;
			int2 = original.Int2;
			data1 = original.Data1;
			data2 = original.Data2;
			data3 = original.Data3;
			data4 = original.Data4;
			target = original.Target;
			weight = original.Weight;
		}

		public string OperandType
		{
			get { return operandType; }
			// Stores the type uppercased, so "abc" and "ABC" compare equal afterwards; a null
			// value throws because ToUpper is called on it.
			set
			{
				string type = value;

				type = type.ToUpper();

				operandType = type;
			}
		}

		public int Int1
		{
			get { return int1; }
			set { int1 = value; }
		}

		public int Int2
		{
			get { return int2; }
			set { int2 = value; }
		}

		public double Data1
		{
			get { return data1; }
			set { data1 = value; }
		}

		public double Data2
		{
			get { return data2; }
			set { data2 = value; }
		}

		public double Data3
		{
			get { return data3; }
			set { data3 = value; }
		}

		public double Data4
		{
			get { return data4; }
			set { data4 = value; }
		}

		public double Target
		{
			get { return target; }
			set { target = value; }
		}

		public double Weight
		{
			get { return weight; }
			set { weight = value; }
		}
	}


	public class ZemaxMeritFunction
	{
		private string meritFunctionName;
		private Int32 rows;
		private Int32 maxRows;
		private Theta.ZemaxOperand[] operand;

		public ZemaxMeritFunction(string filename)
		{
			MeritFunctionName = filename;
			rows = 0;
			maxRows = 2048;
			operand = new ZemaxOperand[maxRows];
		}

		public string MeritFunctionName
		{
			get { return meritFunctionName; }
			// Appends ".mf" unless the text after the last dot is already "mf" in any letter case:
			// "design" becomes "design.mf", "design.MF" is kept, and "a.mf.txt" becomes
			// "a.mf.txt.mf".
			set
			{
				string name = value;
				string[] lastIndex = Regex.Split(name, @"\.");
				if (lastIndex[lastIndex.Length - 1].ToLower() != "mf")
					name = name + ".mf";
				meritFunctionName = name;
			}
		}

		public Int32 Rows
		{
			get { return rows; }
		}

		/// <summary>
		/// Valid rows run from 1 to Rows. The stored operand object itself is returned, so changes
		/// made to it alter the merit function.
		/// </summary>
		public ZemaxOperand GetOperand(Int32 row)
		{
			if (row <= 0 || row > rows)
				throw new SystemException("Row number outside of valid range.");

			return operand[row];
		}

		/// <summary>
		/// Writes a copy at an existing row or at Rows + 1, which appends; with Rows = 3, row 4
		/// appends and row 5 throws. The capacity check runs first, so row 2048 reports the maximum
		/// even when it is also out of range.
		/// </summary>
		public void SetOperand(Int32 row, Theta.ZemaxOperand operandData)
		{
			if (row + 1 > maxRows)
				throw new SystemException("Maximum number of rows reached.");
			else if (row <= 0 || row > rows + 1)
				throw new SystemException("Row number outside of valid range.");
			else if (row >= 1 && row <= rows + 1)
			{
				ZemaxOperand tmpOperand = new ZemaxOperand(operandData);
				operand[row] = tmpOperand;
				if (row == rows + 1)
					rows = rows + 1;
			}
		}

		public void SetOperand(Theta.ZemaxOperand operandData)
		{
			// Rows are stored from index 1, so the array holds maxRows - 1 of them.
			if (rows + 1 == maxRows)
				throw new SystemException("Maximum number of rows reached.");
			else
			{
				ZemaxOperand tmpOperand = new ZemaxOperand(operandData);
				operand[rows + 1] = tmpOperand;
				rows = rows + 1;
			}
		}
	}
}
