/*
 * Merges a list of source item DTOs into an existing list of model items for AutoMapper, pairing
 * entries through a caller-supplied key predicate. The four-argument Resolve reads the DTO list
 * from the source object through the stored selector and hands it to the five-argument Resolve.
 * That method builds a new result list rather than editing the destination list in place. Matched
 * models are updated by mapping onto them, unmatched models are kept, and when the destination is
 * empty every source item is mapped to a new model.
 */
using Abp.Collections.Extensions;
using AutoMapper;
using System.Collections.Generic;
using System.Linq;

namespace DALREREL.TORNEVEL.Core
{
    public class CollectionResolver<TDto, TModel, TItemDto, TItemModel> : IMemberValueResolver<TDto, TModel, List<TItemDto>, List<TItemModel>>, IValueResolver<TDto, TModel, List<TItemModel>>
    {
        /// <summary>
        /// Called as (DTO item, model item); true means both describe the same element.
        /// </summary>
        private readonly System.Func<TItemDto, TItemModel, bool> _keyMatch;
        public CollectionResolver(System.Func<TItemDto, TItemModel, bool> keyMatch)
        {
            _keyMatch = keyMatch;
        }

        private readonly System.Func<TDto, List<TItemDto>> _sourceMember;
        /// <summary>
        /// Only the four-argument Resolve uses the selector; with the one-argument constructor it
        /// stays null.
        /// </summary>
        public CollectionResolver(System.Func<TItemDto, TItemModel, bool> keyMatch, System.Func<TDto, List<TItemDto>> sourceMember) : this(keyMatch)
        {
            _sourceMember = sourceMember;
        }

        public List<TItemModel> Resolve(TDto source, TModel destination, List<TItemModel> destMember, ResolutionContext context)
        {
            return Resolve(source, destination, _sourceMember(source), destMember, context);
        }

        public List<TItemModel> Resolve(TDto sourceDto, TModel destinationModel, List<TItemDto> sourceDtos, List<TItemModel> destinationModels, ResolutionContext context)
        {
            var mapper = context.Mapper;

            var items = new List<TItemModel>();

            //如果源有目标没有，则创建
            if (!destinationModels.IsNullOrEmpty() && !sourceDtos.IsNullOrEmpty())
            {
                // Every existing model is kept in its original order; SingleOrDefault throws if
                // more than one DTO matches the same model.
                foreach (var dto in destinationModels)
                {
                    var item = sourceDtos.SingleOrDefault(model => _keyMatch(model, dto));
                    if (item == null)
                    {
                        items.Add(dto);
                        continue;
                    }

                    // Copies the DTO's values onto the existing model instance, so anything else
                    // holding that instance sees the update.
                    mapper.Map(item, dto);
                    items.Add(dto);
                }

                foreach (var dto in sourceDtos)
                {
                    var item = destinationModels.SingleOrDefault(model => _keyMatch(dto, model));
                    if (item == null)
                    {
                        items.Add(mapper.Map(dto, item));
                    }
                }
            }
            else if (!sourceDtos.IsNullOrEmpty() && destinationModels.IsNullOrEmpty())
            {
                // With an empty destination, three DTOs yield three newly mapped models. If the
                // source list is null or empty, the result is an empty list whatever the
                // destination holds.
                foreach (var item in sourceDtos)
                {
                    items.Add(mapper.Map<TItemModel>(item));
                }
            }
            return items;
        }
    }
}
