/*
 * Yields the first count characters of a char array, starting before the first one so that Current
 * is valid only after MoveNext has returned true.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Obmevel.Utils
{
  /// <summary>
  /// Represent a double-byte character buffer
  /// </summary>
  public partial class CharBuffer : IEnumerable<char>
  {
    partial class Enumerator : IEnumerator<char>
    {
      public Enumerator(char[] buffer, int count)
      {
        _buffer = buffer;
        _count = count;
        _index = -1;
      }

      char IEnumerator<char>.Current
      {
        get { return _buffer[_index]; }
      }
      Object IEnumerator.Current
      {
        get { return _buffer[_index]; }
      }
      public void Dispose()
      {
        _buffer = null;
      }
      public void Reset()
      {
        _index = -1;
      }
      public bool MoveNext()
      {
        _index++;
        // Iteration stops at count, not at the array length, so an array of 16 slots with count 3
        // yields 3 chars.
        if (_index < _count) return true;
        else return false;
      }
    }
  }
}
