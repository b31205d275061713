/*
 * Serializable label-and-number pair used in year report data; DeepCopy returns a new instance
 * carrying the same text and amount.
 */
using System;
using UnityEngine;
namespace Kingdom.Run.Town.YearReport.Part.CsvData {
	[Serializable]
	public class CsvDataTextAndAmount {
		[SerializeField] private string text;

		[SerializeField] private float amount;

		public string Text {
			get => text;

			set => text = value;
		}

		public float Amount {
			get => amount;

			set => amount = value;
		}

		public CsvDataTextAndAmount DeepCopy() { return new CsvDataTextAndAmount { Text = Text, Amount = Amount }; }
	}
}
