/*
 * On Start, passes the required application core services both to the validation controller part
 * and to the file references validator. Shutdown does nothing, and the component offers a
 * multiple-session life cycle model.
 */
using torneTec.Veos.Components.Foundation;
using torneTec.Veos.Components.Foundation.Contracts;
using torneTec.Veos.Components.Foundation.DependencyDeclaration.Attributes;
using torneTec.Veos.Components.ValidationController.Internal;
using torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators.ImmutablesValidators;

namespace torneTec.Veos.Components {
    public sealed class ValidationControllerComponent : ComponentBase {
        [RequiringPort] public IApplicationCoreServices RpApplicationCoreServices { get; set; }

        public override void Start() {
            ValidationControllerPart part = GetCreatedComponentPart<ValidationControllerPart>(true);
            // Hands the part the same core services instance that the file references validator
            // receives on the next line.
            part.ApplicationCoreServices = RpApplicationCoreServices;
            FileReferencesValidator.Instance.Initialize(RpApplicationCoreServices);
        }

        public override void Shutdown() {
            // Do nothing here
        }

        public override ComponentPartLifeCycleModel OfferedLifeCycleModel =>
            ComponentPartLifeCycleModel.MultipleSession;
    }
}
