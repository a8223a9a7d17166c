/*
 * Holds one trigger's name, definition text and type, and whether update, insert or delete fire
 * it. All values are plain settable properties with no checks.
 */
using System;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Database
{
    public class DatabaseTrigger
    {
        private String mName;
        private String mDefinition;
        private bool mOnUpdate;
        private bool mOnInsert;
        private bool mOnDelete;
        private TriggerType mTriggerType;

        public TriggerType TriggerType
        {
            get { return mTriggerType; }
            set { mTriggerType = value; }
        }

        public bool OnUpdate
        {
            get { return mOnUpdate; }
            set { mOnUpdate = value; }
        }

        public bool OnInsert
        {
            get { return mOnInsert; }
            set { mOnInsert = value; }
        }

        public bool OnDelete
        {
            get { return mOnDelete; }
            set { mOnDelete = value; }
        }

        public String Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public String Definition
        {
            get { return mDefinition; }
            set { mDefinition = value; }
        }

        public DatabaseTrigger() { }

        /// <summary>
        /// Leaves the definition null, the type at its default enum value and the event flags false
        /// until they are set.
        /// </summary>
        public DatabaseTrigger(string name)
        {
            mName = name;
        }
    }
}
