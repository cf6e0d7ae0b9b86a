/*
 * Derives from WindLoadCalculationBase and adds only an empty public parameterless constructor, so
 * all behaviour is inherited.
 */
using System.Security.Cryptography.X509Certificates;
using FenneMex.Enumerations;
using UnitsNet;
using UnitsNet.Units;

namespace FenneMex.Models
{
	public class NoWindLoadSpecificationStrategy : WindLoadCalculationBase
	{

		public NoWindLoadSpecificationStrategy()
		{
		}

	}
}
