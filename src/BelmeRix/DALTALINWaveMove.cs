/*
 * Scrolls two wave copies to the right without end. Start places the child at x = -posX. Each
 * frame, any copy that has come within 1.5 units of posX is reset to childPos, and then both move
 * right by speed × deltaTime.
 */
using UnityEngine;

namespace BelmeRix
{
    public class DALTALINWaveMove : MonoBehaviour
    {
        [SerializeField] private Transform _childTransform;
        private Transform _transform;
        [SerializeField] private float posX=427;
        [SerializeField] private Vector2 childPos=new Vector2(0,-44);
        [SerializeField] private float speed=1f;
        private void Start()
        {
            _transform = transform;
            childPos.x = -posX;
            _childTransform.localPosition = childPos;
        }

        // Update is called once per frame
        void Update()
        {
            // The check runs before moving. With posX at 427, a copy resets once its x passes
            // 425.5.
            if (_transform.localPosition.x > posX-1.5f)
            {
                _transform.localPosition= childPos;
            }
            if (_childTransform.localPosition.x > posX-1.5f)
            {
                _childTransform.localPosition=childPos;
            }
            _transform.Translate(Vector3.right*Time.deltaTime*speed);
            _childTransform.Translate(Vector3.right*Time.deltaTime*speed);
        }
    }
}
