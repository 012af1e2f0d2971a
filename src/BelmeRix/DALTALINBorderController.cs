/*
 * Turns the children named Left, Top, Right and Bottom into play-area borders. Awake gives each
 * one a DALTALINBorder marked as a Border object with its side. A missing child name makes the
 * dictionary lookup throw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelmeRix
{
    public class DALTALINBorderController:MonoBehaviour
    {
        private Dictionary<String, GameObject> _allObjects;
        
        private DALTALINBorder Left;
        private DALTALINBorder Top;
        private DALTALINBorder Right;
        private DALTALINBorder Bottom;

        void Awake()
        {
            _allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
            
            // On an active object, AddComponent runs the new border's Awake at once, so its layer
            // is set before its fields.
            Left = _allObjects["Left"].AddComponent<DALTALINBorder>();
            Left.GameObjectType = CNBGameObjectType.Border;
            Left.BorderType = DALTALINBorderType.Left;
            
            Top = _allObjects["Top"].AddComponent<DALTALINBorder>();
            Top.GameObjectType = CNBGameObjectType.Border;
            Top.BorderType = DALTALINBorderType.Top;
            
            Right = _allObjects["Right"].AddComponent<DALTALINBorder>();
            Right.GameObjectType = CNBGameObjectType.Border;
            Right.BorderType = DALTALINBorderType.Right;
            
            Bottom = _allObjects["Bottom"].AddComponent<DALTALINBorder>();
            Bottom.GameObjectType = CNBGameObjectType.Border;
            Bottom.BorderType = DALTALINBorderType.Bottom;
        }

    }
}
