// The page functions that the code registers with ScriptManager, each in its plainest working form.
function CloseAllModals() {
    $('.modal').modal('hide');
}
