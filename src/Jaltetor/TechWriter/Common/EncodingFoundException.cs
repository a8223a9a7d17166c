using System;
using System.Text;

namespace Jaltetor.TechWriter.Common
{
    ///<summary>
    ///This exception is thrown when an encoding is found in a converted xml file. </summary>
    internal class EncodingFoundException : Exception
    {
        #region Fields

        Encoding _encoding;
        #endregion

        #region Constructors

        /// <summary>
        /// The base Exception gets no message, so handlers must read the Encoding property; a null
        /// encoding is stored without any check.
        /// </summary>
        internal EncodingFoundException(Encoding encoding)
        {
            _encoding = encoding;
        }

        #endregion

        #region Properties


        ///<summary>
        ///    Gets the encoding found.</summary>
        ///<returns>
        ///    The encoding found.</returns>
        internal Encoding Encoding
        {
            get { return _encoding; }
        }

        #endregion
    }
}
