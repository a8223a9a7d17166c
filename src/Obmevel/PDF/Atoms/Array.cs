/*
 * Writes a list of atoms as a bracketed array. WrapBound controls the line breaks, and Shrink
 * writes a lone atom without brackets.
 */
using System;
using System.Collections.Generic;

namespace Obmevel.PDF.Atoms
{
	/// <summary>
	/// 数组原子
	/// </summary>
	internal class Array : List<IAtom>, IAtom
	{
		#region 成员定义

		int _wrapBound;         //换行界限,<=0单行,>0每行个数
		bool _shrink;           //当仅一个原子时去除数组形式 default=false

		#endregion

		//换行界限
		public int WrapBound
		{
			get
			{
				return _wrapBound;
			}
			set
			{
				_wrapBound = value;
			}
		}

		//当仅一个原子时去除数组形式
		public bool Shrink
		{
			get
			{
				return _shrink;
			}
			set
			{
				_shrink = value;
			}
		}

		#region 方法

		/// <summary>
		/// 写文件
		/// </summary>
		public void Write(Writer writer)
		{
			int capacity = Count;

			//当仅一个原子时去除数组形式
			if (capacity == 1 && _shrink)
			{
				//取首原子
				IAtom atom = this[0];
				atom.Write(writer);
				return;
			}

			// A WrapBound of 1 puts each atom on its own line between "[" and "]". Otherwise the
			// array is written as "[ " … " ]", so an empty array becomes "[  ]".
			if (_wrapBound == 1)
			{
				writer.Write("[");
				writer.Write((byte)'\n');
			}
			else
			{
				writer.Write("[ ");
			}

			for (int index = 0; index < capacity; index++)
			{
				IAtom atom = this[index];
				atom.Write(writer);

				if (_wrapBound > 0)
				{
					if (index < capacity - 1)   //条件:index非末尾
					{
						// A line break follows every WrapBound-th atom except the last. With a
						// WrapBound of 3 and seven atoms, the lines hold 3, 3 and 1 atoms.
						if ((index + 1) % _wrapBound == 0)
							writer.Write((byte)'\n');
						else
							writer.Write(" ");
					}
				}
				else
				{
					if (index < capacity - 1)
						writer.Write(" ");
				}
			}

			if (_wrapBound == 1)
			{
				writer.Write("]");
			}
			else
			{
				writer.Write(" ]");
			}
		}

		#endregion
	}
}
