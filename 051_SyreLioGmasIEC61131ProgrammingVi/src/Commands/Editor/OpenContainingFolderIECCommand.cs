/*
 * Opens the folder of whatever project item the command parameter resolves to, through FileHelper.
 * Each supported item kind is tried in a fixed order, and only the first that matches is used.
 * Project, program and graphic models supply their own folder, while variables, folders and the
 * four container kinds supply their owning project's folder. When opening fails, the folder path
 * followed by a resource message is printed as a build message through the programming model.
 * CanExecute only checks that some supported kind can be extracted from the parameter.
 */
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Editor
{
  public class OpenContainingFolderIECCommand : BaseCommandEx
  {
    public override void Execute(object parameter)
    {
      // Failure messages are printed through the programming model, so nothing is opened without
      // one.
      ProgrammingModel programmingModel = GetProgrammingModel(parameter);
      if(programmingModel == null)
      {
        return;
      }
      ProjectModel projectModel = GetProjectModel(parameter);
      // The order of the checks decides what happens when a parameter resolves to several kinds: a
      // project wins over a program, a program over a graphic, and so on down to the graphic
      // container.
      if(projectModel != null)
      {
        // A false result from OpenFolder means the folder was not opened; the printed message is
        // the folder path with the resource text appended directly, with no separator added here.
        if(!FileHelper.OpenFolder(projectModel.Folder))
        {
          PrintBuildMessage(programmingModel, projectModel.Folder + Resources.OpenContainingFolderIECCommand_Execute_is_unavailable);
        }   
        return;
      }
      ProgramModel programModel = GetProgramModel(parameter);
      if(programModel != null)
      {
        if(!FileHelper.OpenFolder(programModel.Folder))
        {
          PrintBuildMessage(programmingModel, programModel.Folder + Resources.OpenContainingFolderIECCommand_Execute_is_unavailable);
        }   
        return;
      }
      GraphicModel graphicModel = GetGraphicModel(parameter);
      if(graphicModel != null)
      {
        if(!FileHelper.OpenFolder(graphicModel.Folder))
        {
          PrintBuildMessage(programmingModel, graphicModel.Folder + Resources.OpenContainingFolderIECCommand_Execute_is_unavailable);
        }   
        return;
      }
      VariableModel variableModel = GetVariableModel(parameter);
      // A variable without a project does not end the search, so the later folder and container
      // checks still run.
      if(variableModel != null && variableModel.Project != null)
      {
        if(!FileHelper.OpenFolder(variableModel.Project.Folder))
        {
          PrintBuildMessage(programmingModel, variableModel.Project.Folder + Resources.OpenContainingFolderIECCommand_Execute_is_unavailable);
        }       
        return;
      }
      FolderModel folderModel = GetFolderModel(parameter);
      if(folderModel != null && folderModel.Project != null)
      {
        if(!FileHelper.OpenFolder(folderModel.Project.Folder))
        {
          PrintBuildMessage(programmingModel, folderModel.Project.Folder + Resources.OpenContainingFolderIECCommand_Execute_is_unavailable);
        }       
        return;
      }
      ProjectContainer projectContainer = GetProjectContainer(parameter);
      if(projectContainer != null && projectContainer.Project != null)
      {
        if(!FileHelper.OpenFolder(projectContainer.Project.Folder))
        {
          PrintBuildMessage(programmingModel, projectContainer.Project.Folder + Resources.OpenContainingFolderIECCommand_Execute_is_unavailable);
        }       
        return;
      }
      POUContainer pouContainer = GetPOUContainer(parameter);
      if(pouContainer != null && pouContainer.Project != null)
      {
        if(!FileHelper.OpenFolder(pouContainer.Project.Folder))
        {
          PrintBuildMessage(programmingModel, pouContainer.Project.Folder + Resources.OpenContainingFolderIECCommand_Execute_is_unavailable);
        }       
        return;
      }
      ProgramContainer programContainer = GetProgramContainer(parameter);
      if(programContainer != null && programContainer.Project != null)
      {
        if(!FileHelper.OpenFolder(programContainer.Project.Folder))
        {
          PrintBuildMessage(programmingModel, programContainer.Project.Folder + Resources.OpenContainingFolderIECCommand_Execute_is_unavailable);
        }       
        return;
      }
      // If no kind resolves to a usable folder owner, Execute returns without opening anything or
      // printing a message.
      GraphicContainer graphicContainer = GetGraphicContainer(parameter);
      if(graphicContainer != null && graphicContainer.Project != null)
      {
        if(!FileHelper.OpenFolder(graphicContainer.Project.Folder))
        {
          PrintBuildMessage(programmingModel, graphicContainer.Project.Folder + Resources.OpenContainingFolderIECCommand_Execute_is_unavailable);
        }       
        return;
      }    
    }
    public override bool CanExecute(object parameter)
    {
      ProjectModel projectModel = GetProjectModel(parameter);
      ProgramModel programModel = GetProgramModel(parameter);
      GraphicModel graphicModel = GetGraphicModel(parameter);
      VariableModel variableModel = GetVariableModel(parameter);
      FolderModel folderModel = GetFolderModel(parameter);
      ProjectContainer projectContainer = GetProjectContainer(parameter);
      POUContainer pouContainer = GetPOUContainer(parameter);
      ProgramContainer programContainer = GetProgramContainer(parameter);
      GraphicContainer graphicContainer = GetGraphicContainer(parameter);
      // Unlike Execute, this needs no programming model and does not check for an owning project,
      // so a variable or container without a project still enables the command.
      return projectModel != null 
        || programModel != null 
        || graphicModel != null 
        || variableModel != null 
        || folderModel != null
        || projectContainer != null
        || pouContainer != null
        || programContainer != null
        || graphicContainer != null;
    }
  }
}
