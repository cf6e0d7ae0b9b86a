/*
 * The measurement system choice, English or metric, each value tagged with a localized description
 * key.
 */
using System;

namespace FenneMex.Enumerations;

[Serializable]
public enum MeasurementSystem
{
   [LocalizedDescription("EnglishDescription")]
   English,
   [LocalizedDescription("MetricDescription")]
   Metric
}
