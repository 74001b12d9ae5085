/*
 * Weighted random picking. Each element carries a weight, and the list lazily normalizes the
 * weights into cumulative shares ending near 1, which are compared with RandomGenerator.value.
 * Adding, removing, clearing or assigning through the indexer only marks the list stale.
 * probabilityValueSum, Find, FindAll, the indexer getter and picking normalize first. Picking
 * several distinct elements disables each chosen one and renormalizes, then re-enables all.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TordeRel.Math
{
    public class DataWithProbability<T>
    {
        public T data;

        /// <summary>
        /// _probabilityActual is the weight used for picking, and _probabilitySet is what Enable
        /// restores. The probability setter writes only _probabilitySet and does not mark the
        /// owning list stale, so a new weight counts only after Enable and a later normalization.
        /// </summary>
        private double _probabilityActual;
		private double _probabilitySet;
		public double normalizedProbability;
		public double summedProbability;

		public DataWithProbability(T _data, double _probability)
		{
			data = _data;
			_probabilitySet = _probability;
			_probabilityActual = _probability;
			summedProbability = 0;
			normalizedProbability = 0;
		}

		public double probability {
            get {
                return _probabilityActual;
            }
            set {
                _probabilitySet = value;
            }
        }

        public void Disable()
        {
            // A disabled element keeps its stored weight but contributes zero, so picking never
            // returns it.
            _probabilityActual = 0;
        }

        public void Enable()
        {
            _probabilityActual = _probabilitySet;
        }
    }

	public class ProbabilityList<T> : IEnumerable<T>
	{
		private List<DataWithProbability<T>> _list = null;
		private bool _isNormalized = false;
		private double _probabilityValueSum;

		public int Count
		{
			get { return _list != null ? _list.Count : 0; }
		}

		public double probabilityValueSum {
            get {
                _Validate();
                return _probabilityValueSum;
            }
		}

        void _Invalidate() { _isNormalized = false; }
        void _Validate() { if (!_isNormalized) { _Normalize(); _isNormalized = true; } }
        /// <summary>
        /// Example: weights A=1 and B=3 give sum 4, normalized shares 0.25 and 0.75, and summed
        /// values 0.25 and 1.0. With a zero sum the method stops before the second pass and leaves
        /// earlier normalized and summed values in place.
        /// </summary>
        void _Normalize()
        {
            _probabilityValueSum = 0;
            if (_list == null)
                return;
			for (int i=0;i<_list.Count;++i)
			{
				_probabilityValueSum += _list[i].probability;
			}

			if (_probabilityValueSum == 0)
				return;

			double normalizedProbabilitySum = 0;
			for (int i = 0; i < _list.Count; ++i)
			{
				double normalizedProbability = _list[i].probability / _probabilityValueSum;
				_list[i].normalizedProbability = normalizedProbability;

				normalizedProbabilitySum += normalizedProbability;
				_list[i].summedProbability = normalizedProbabilitySum;
			}
		}

		public void Add(T element, double probability)
		{
            if (_list == null)
                _list = new List<DataWithProbability<T>>();
			_list.Add(new DataWithProbability<T>(element, probability));
            _Invalidate();
		}

        public DataWithProbability<T> Find(Predicate<DataWithProbability<T>> match)
        {
            if(_list != null)
            {
                _Validate();
                return _list.Find(match);
            }
            return null;
        }

        public List<DataWithProbability<T>> FindAll(Predicate<DataWithProbability<T>> match)
        {
            if (_list != null)
            {
                _Validate();
                return _list.FindAll(match);
            }
            return null;
        }

        public bool Remove(Predicate<DataWithProbability<T>> match)
        {
            if (_list != null)
            {
                int index = _list.FindIndex(match);
                if(index >= 0)
                {
                    _list.RemoveAt(index);
                    _Invalidate();
                    return true;
                }
            }
            return false;
        }

        public void Clear()
        {
            // Dropping the list makes Count read 0, Find and FindAll return null, and
            // GetRandomElement return default(T).
            _list = null;
            _Invalidate();
        }

        public DataWithProbability<T> this[int index] {
            get {
                _Validate();
                // Normalizes before returning, so normalizedProbability and summedProbability on
                // the entry are current.
                return _list[index];
            }
            set {
                _Invalidate();
                _list[index] = value;
            }
        }
        
		public T GetRandomElement()
		{
            var data = _GetRandomDataElement();
            return data == null ? default(T) : data.data;
		}

        DataWithProbability<T> _GetRandomDataElement()
        {
            if (_list == null)
                return null;
            _Validate();
            int i;
			double random = RandomGenerator.value;
			// Returns the first enabled element whose cumulative share reaches the random value.
			// With A=1 and B=3, a draw of 0.6 passes A (0.25) and returns B (1.0). Zero-weight
			// elements are skipped, so if every weight is zero the result is null.
			for (i = 0; i < _list.Count; ++i)
			{
				if ((_list[i].probability > 0.0f) && (_list[i].summedProbability >= random))
					return _list[i];
			}
            return null;
		}

        void _EnableAll()
        {
            for (int i = 0; i < _list.Count; ++i)
                _list[i].Enable();
            _Normalize();
            _isNormalized = true;
        }

        /// <summary>
        /// Returns random elements of the set depending on the allocated probabilities for the elements.
        /// </summary>
        /// <param name="count">Number of elements</param>
        /// <param name="eachElementOnlyOnce">If true, each element is return at maximum once removing probability.</param>
        /// <returns>Returns an array containing null entries if unsufficient.</returns>
        public T[] GetRandomElements(int count, bool eachElementOnlyOnce = true)
        {
            // Asking for more distinct elements than exist returns null instead of a partial
            // array.
            if (_list == null || (count > Count && eachElementOnlyOnce))
                return null;
            var result = new T[count];
            if (!eachElementOnlyOnce)
            {
                for (int i = 0; i < count; ++i)
                    result[i] = GetRandomElement();
            }
            else
            {
                for (int i = 0; i < count; ++i)
                {
                    var data = _GetRandomDataElement();
                    // When no enabled weight remains, the loop stops early and the rest of the
                    // array keeps default values.
                    if (data != null)
                    {
                        result[i] = data.data;
                        data.Disable();
                        // The final pick needs no renormalization, because _EnableAll renormalizes
                        // anyway.
                        if (i < count - 1)
                            _Normalize();
                    }
                    else break;
                }
                // Restores every element's stored weight, including ones disabled before this
                // call, and leaves the list normalized.
                _EnableAll();
            }
            return result;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (var i in _list)
                yield return i.data;
        }

        IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
