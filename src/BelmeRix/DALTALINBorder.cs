/*
 * Marks one edge of the play area with its side and puts it on the border layer.
 */
using UnityEngine;

namespace BelmeRix
{
    public class DALTALINBorder:BelmeRixBaseObject
    {
        public DALTALINBorderType BorderType;
        void Awake()
        {
            gameObject.layer = BelmeRixController.DALTALINBorderLayer;
        }
    }
}
