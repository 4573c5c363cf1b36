/*
 * Contract to fetch an eligible discount by id and exchange it, both returning DiscountDto.
 */
using LayersDTO;
using System;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic.Interfaces
{
    public interface IDiscountLogic
    {
        Task<DiscountDto> GetEligibleDiscountAsync(Guid discountId);
        Task<DiscountDto> ExchangeAsync(Guid discountId);
    }
}
