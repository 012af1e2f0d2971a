/*
 * Marks one edge of the play area with its side and puts it on the border layer.
 */
using UnityEngine;

namespace BelmeRix
{
    public class DALTALINBorder:CNBGameBaseObject
    {
        public DALTALINBorderType BorderType;
        void Awake()
        {
            gameObject.layer = CNBGameController.DALTALINBorderLayer;
        }
    }
}
