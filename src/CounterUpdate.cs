/*
 * Animates a TextMesh number up or down to a target. counterUpdate sets the end value and a start
 * point that far back. Update then moves by a fixed step each frame until nothing remains, and
 * calls made mid-animation add to the pending amount.
 */
using UnityEngine;

public class CounterUpdate : MonoBehaviour
{
	private int					_currentValue;
	private int					_destinationValue;
	private int					_offset = 1;
	private int                 _valueToAdd;
	public  int					_countingTime = 2000;
	public 	TextMesh 			currentText;
	public	bool 				updateFinish;
	public	int					index;


	void Update () 
	{
		if( currentText != null && _valueToAdd != 0 )
		{
			if(_destinationValue > _currentValue)
			{
				_valueToAdd -= _offset;

				// The last step is shortened so the count lands on the target instead of
				// overshooting.
				if(_valueToAdd < 0)
				{
					_offset = _valueToAdd + _offset;
					_valueToAdd = 0;
				}

				_currentValue += _offset;
			}
			else
			{
				_valueToAdd += _offset;
				
				if(_valueToAdd > 0)
				{
					_offset = _offset - _valueToAdd;
					_valueToAdd = 0;
				}
				
				_currentValue -= _offset;
			}

			currentText.text = ConversionUtils.addSeparateCharToValue( _currentValue, ",");
		}
	}

	public void counterUpdate(int currentValue, int valueToAdd)
	{
		if(_valueToAdd == 0)
		{
			currentText.text = ConversionUtils.addSeparateCharToValue( currentValue, ",");
		}
		index = 0;
		_valueToAdd += valueToAdd; 
		_destinationValue = currentValue;
		_currentValue = -1 * _valueToAdd + currentValue;
		// Aims to finish in _countingTime ms at 30 frames per second. For example, adding 600 over
		// 2000 ms gives 600/60 = 10 per frame, with a minimum of 1.
		_offset = Mathf.Abs(_valueToAdd)/(30 * _countingTime / 1000);
		_offset = Mathf.Max(1, _offset);
	}
}
