using System.Linq;
using torneTec.Veos.Components.ValidationController.Enums;
using Xunit;

namespace torneTec.Veos.Components.ValidationController.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartedComponentValidatesAnApplication()
        {
            var controller = Host.Start();
            var application = Host.Application(out _);

            var result = controller.StartValidation(application, ValidationPhasesEnum.Both);

            Assert.Equal(ValidationResultLevelsEnum.OK, result.GlobalLevel);
            Assert.Equal("simulation system App", result.ValidatedObjectUiName);
            Assert.Contains(result.PropertyResults, r => r.ValidationRuleName == "ApplicationProcessCollectionNotEmpty");
            Assert.Equal("VPU P1", result.ChildrenResults.Single().ValidatedObjectUiName);

            application.Name = "";
            result = controller.StartValidation(application, ValidationPhasesEnum.Both);

            Assert.Equal(ValidationResultLevelsEnum.Error, result.GlobalLevel);
            Assert.Contains(result.PropertyResults, r => r.ValidationRuleName == "simulation system.NameNotEmpty" && r.Level == ValidationResultLevelsEnum.Error);
        }
    }
}
