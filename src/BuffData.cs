/*
 * Stores numeric attributes as two persisted parallel arrays, one of ids and one of values. An
 * id's position in the first array is the slot of its value in the second. Reads sum the values of
 * one or more ids, and writes append a new id before setting its slot. A whole set can be merged
 * in by addition or overwritten by copy from another BuffData.
 */
using ralderix;
using System.Collections.Generic;

namespace IdleDefense
{
    public class BuffData : DataGroup
    {
        private const int ID_ATT_ID = 0;

        private const int ID_ATT_VALUE = 1;

        /// <summary>
        /// A shared instance built with no attributes.
        /// </summary>
        public static BuffData ZERO = new BuffData(0);

        private IntArrayString mAttributesId;

        private FloatArrayString mAttributesValue;

        public BuffData(int pId) : base(pId)
        {
            this.mAttributesId = base.addData<IntArrayString>(IntArrayString.create(0, -1));
            this.mAttributesValue = base.addData<FloatArrayString>(FloatArrayString.create(1, 0f));
        }

        /// <summary>
        /// Sums the values of all the given ids, so a caller can combine several ids into one
        /// total.
        /// </summary>
        public float getAttribute(params int[] pIds)
        {
            float num = 0f;
            for (int i = 0; i < pIds.Length; i++)
            {
                num += this.mAttributesValue.getValueAt(this.mAttributesId.getIndexOf(pIds[i]));
            }
            return num;
        }

        /// <summary>
        /// Appending the id first keeps the two arrays aligned, so the index found next is valid
        /// for the value array.
        /// </summary>
        public BuffData setAttribute(int pId, float pValue)
        {
            if (!this.hasAtt(pId))
            {
                this.mAttributesId.addValue(pId);
            }
            int indexOf = this.mAttributesId.getIndexOf(pId);
            this.mAttributesValue.setValueAt(indexOf, pValue);
            return this;
        }

        /// <summary>
        /// Adds to the current value instead of replacing it.
        /// </summary>
        private BuffData addAttribute(int pId, float pValueAdd)
        {
            return this.setAttribute(pId, this.getAttribute(new int[]
            {
                pId
            }) + pValueAdd);
        }

        public List<int> getAttIdList()
        {
            return this.mAttributesId.listValues();
        }

        public List<float> getAttValueList()
        {
            return this.mAttributesValue.listValues();
        }

        public void replaceAttribute(int pIndex, int pId, int pValue)
        {
            // An index past the end becomes the current count. Example: with 3 ids, pIndex 7
            // writes at slot 3.
            int index = (pIndex >= this.mAttributesId.getTotalValues()) ? this.mAttributesId.getTotalValues() : pIndex;
            this.mAttributesId.setValueAt(index, pId);
            this.mAttributesValue.setValueAt(index, (float)pValue);
        }

        /// <summary>
        /// Only positive values count, so a set holding only zero or negative values reports no
        /// effect.
        /// </summary>
        public bool hasBuffEffect()
        {
            List<float> list = this.mAttributesValue.listValues();
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                float num = list[i];
                if (num > 0f)
                {
                    return true;
                }
            }
            return false;
        }

        public void resetAllAtt()
        {
            this.mAttributesId.clearValue();
            this.mAttributesValue.clearValue();
        }

        public bool hasAtt(int pId)
        {
            return this.mAttributesId.getIndexOf(pId) >= 0;
        }

        /// <summary>
        /// Merges by addition. An id present in both sets ends with the sum, and ids found only in
        /// pData are appended.
        /// </summary>
        public void addAllAttributes(BuffData pData)
        {
            List<int> attIdList = pData.getAttIdList();
            int count = attIdList.Count;
            for (int i = 0; i < count; i++)
            {
                int num = attIdList[i];
                this.addAttribute(num, pData.getAttribute(new int[]
                {
                    num
                }));
            }
        }

        /// <summary>
        /// Ids 5, 7, 9, 16, 18 and 23 report false and every other id reports true. The
        /// attack-speed ids used by AttackData.setLevel (5, 16 and 18) are among the false ones.
        /// </summary>
        public static bool isIncrease(int pId)
        {
            switch (pId)
            {
                case 5:
                case 7:
                case 9:
                case 16:
                case 18:
                case 23:
                    return false;
                default:
                    return true;
            }
        }

        public void copyAttribulte(int pId, BuffData pOther)
        {
            this.setAttribute(pId, pOther.getAttribute(new int[]
            {
                pId
            }));
        }

        /// <summary>
        /// Overwrites each of pData's ids with pData's value. Ids found only in this set keep their
        /// own values.
        /// </summary>
        public void copyAllAttributes(BuffData pData)
        {
            List<int> attIdList = pData.getAttIdList();
            int count = attIdList.Count;
            for (int i = 0; i < count; i++)
            {
                int pId = attIdList[i];
                this.copyAttribulte(pId, pData);
            }
        }

        public void printInfo()
        {
        }
    }
}
