/*
 * Declares the domain-service contract for document definitions: creating and updating them,
 * opening them to read or edit, moving them through the DocumentDefinitionStatus steps of
 * validation and publication, and new versions, quiz questions and distribution. Each method that
 * takes a language defaults it to "es".
 */
using Abp.Domain.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Peltafen.Compliance.Storage;

namespace Peltafen.Compliance.Documents
{
    /// <summary>
    /// Document lifecycle, quiz and distribution operations of <see cref="DocumentManager"/>.
    /// </summary>
    public interface IDocumentManager : IDomainService
    {
        /// <summary>
        /// Optional parameters come last; unless given, description is null and version is 1.
        /// </summary>
        Task<DocumentDefinition> CreateDocumentDefinition(int? tenantId, string name, DateTime effectiveDate, long typeId, long userId, string description = null, string lang = "es", int version = 1);

        Task<DocumentDefinition> UpdateDocumentDefinition(long id, DateTime newEffectiveDate, long userId, string newDescription = null);

        /// <summary>
        /// A call with four positional arguments binds to the overload above, because C# prefers
        /// the candidate that needs no default values, so its string becomes the description; to
        /// set a name, pass five arguments or name the parameter.
        /// </summary>
        Task<DocumentDefinition> UpdateDocumentDefinition(long id, DateTime newEffectiveDate, long userId, string name, string newDescription = null);

        Task DeleteDocumentDefinition(DocumentDefinition document);

        Task<DocumentDefinition> ReadDocument(DocumentDefinition document, string lang = "es");

        Task<DocumentDefinition> EditDocument(DocumentDefinition document, long userId, string lang = "es");

        Task PublishDocument(long documentDefinitionId);

        Task ValidateDocument(long documentDefinitionId);

        Task RejectValidationDocument(long documentDefinitionId, string rejectUserFullName);

        Task SendDocumentToValidate(long documentDefinitionId, bool mandatoryTest = false);

        Task SendDocumentToPublish(long documentDefinitionId);

        Task<DocumentDefinition> NewDocumentVersion(long documentDefinitionId, DateTime newEffectiveDate, long userId, string lang = "es");

        Task<double> GetTotalEmployeesByAreaUnit(long? areaUnitKey, long? levelKey, int? tenantId, bool onlyActiveUsers = false);

        Task<BinaryObject> GetUserFileById(string fileId, int? tenantId);

        Task UpdateDocDefinitionStatusAndRecordTransition(DocumentDefinition documentDefinition, DocumentDefinitionStatus newStatus);

        Task CreateOrUpdateDocumentTestDefinition(long id, List<DocumentTestQuestionDefinition> listOfTestQuestions);

        Task CreateOrUpdateDistribution(long documentId, List<long> distributionOus, List<long> distributionLevels);
    }
}
