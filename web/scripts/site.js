// The page functions that the code registers with ScriptManager, each in its plainest working form.
function CloseAllModals() {
    $('.modal').modal('hide');
}

// Shows tab n (0 = the first, hidden tabs counted) of the surface's form tabs and view tabs.
function setCurrentTab(n) {
    $('#fsurfaceTabs, #vsurfaceTabs').each(function () {
        $(this).find('a[data-toggle=tab]').eq(n).tab('show');
    });
}

// Opens the groups whose toggle links are named (a comma list of ids, "tog" + the group's name).
function ExpandSurfaceGroupAccordian(toggles) {
    $.each(toggles.split(','), function (i, id) {
        $($('#' + id).attr('href')).collapse('show');
    });
}

// Shades the listing score boxes (medicalListings) by their score: 0-1 green, 2 amber, 3 or more red
// (Bootstrap's bg-success, bg-warning and bg-danger colours, set on the box: .form-control's white
// background outranks those classes).
function UpdateColors(n) {
    $('.listingScore').each(function () {
        var score = parseInt(this.value, 10);
        $(this).css('background-color', isNaN(score) ? '' : score >= 3 ? '#f2dede' : score == 2 ? '#fcf8e3' : '#dff0d8');
    });
}

// Body maps: an element with class "bodyMap" gets one checkbox per body part; its value is the
// comma list of the chosen parts. The complaint modal's map also has class "complaintBodyMap";
// any other is the form's body map field. The values are kept here, so a partial postback that
// redraws a map loses nothing.
var bodyParts = ['Head', 'Neck', 'Left shoulder', 'Right shoulder', 'Upper back', 'Lower back', 'Chest', 'Abdomen',
    'Left arm', 'Right arm', 'Left hand', 'Right hand', 'Hips', 'Left leg', 'Right leg', 'Left knee', 'Right knee',
    'Left foot', 'Right foot'];
var bodyMaps = { field: { value: '', view: false }, complaint: { value: '', view: false } };
var bodyMapPending = null;
var bodyMapSaved = false;

// The form's map is also kept in the tab's session storage (from: the value the form was shown
// with, to: the value chosen since): Save is a full postback, and the formSaveClick of its
// response posts the chosen value.
function KeepFieldMap(from) {
    sessionStorage.setItem('bodyMapField', JSON.stringify({ from: from, to: bodyMaps.field.value }));
}

function KeptFieldMap() {
    return JSON.parse(sessionStorage.getItem('bodyMapField')) || { from: '', to: bodyMaps.field.value };
}

function BodyMapKind(map) {
    return $(map).hasClass('complaintBodyMap') ? 'complaint' : 'field';
}

function DrawBodyMaps() {
    $('.bodyMap').each(function () {
        var map = $(this), state = bodyMaps[BodyMapKind(this)], chosen = state.value.split(',');
        if (map.find('.bodyPart').length == 0)
            $.each(bodyParts, function (i, part) {
                map.append($('<label class="checkbox-inline"></label>').append($('<input type="checkbox" class="bodyPart" />').val(part), ' ' + part));
            });
        map.find('.bodyPart').each(function () {
            this.checked = $.inArray(this.value, chosen) >= 0;
            this.disabled = state.view;
        });
    });
}

// Shows a body map value ('1' as view: read only). The complaints module calls it just before it
// opens its modal, so the modal's map takes it; otherwise it is the form's (see pageLoad).
function SetupBodyParts(map, mode, view) {
    bodyMapPending = { value: map || '', view: view == '1' };
}

$(document).on('show.bs.modal', function (e) {
    if (bodyMapPending && $(e.target).find('.complaintBodyMap').length > 0) {
        bodyMaps.complaint = bodyMapPending;
        bodyMapPending = null;
    }
    DrawBodyMaps();
});

// Run by the ScriptManager after every full or partial page load (after the startup scripts).
function pageLoad() {
    var kept = KeptFieldMap();
    if (bodyMapPending) bodyMaps.field = bodyMapPending;
    // After a save the form shows the map it saved, unless it now shows another one.
    if (bodyMapSaved && (!bodyMapPending || bodyMapPending.value == kept.from)) bodyMaps.field.value = kept.to;
    if (bodyMapPending || bodyMapSaved) KeepFieldMap(bodyMaps.field.value);
    bodyMapPending = null;
    bodyMapSaved = false;
    DrawBodyMaps();
}

$(document).on('change', '.bodyMap .bodyPart', function () {
    var map = $(this).closest('.bodyMap');
    bodyMaps[BodyMapKind(map)].value = map.find('.bodyPart:checked').map(function () { return this.value; }).get().join(',');
    if (BodyMapKind(map) == 'field') KeepFieldMap(KeptFieldMap().from);
});

// Saves the complaint modal's body map into the complaint (after the complaint was saved).
function complaintBodySave(id) {
    $.post('/bodymap.ashx', { complaintId: id, map: bodyMaps.complaint.value });
}

// Saves the form's body map as the body map field's value for the item (after the form was saved).
function formSaveClick(surfaceItemId, surfaceFieldId) {
    bodyMapSaved = true;
    $.post('/bodymap.ashx', { surfaceItemId: surfaceItemId, surfaceFieldId: surfaceFieldId, map: KeptFieldMap().to });
}

// Fills the image preview modal from the attachment link that opens it (data-image, data-title, data-caption).
$(document).on('show.bs.modal', '#image-preview', function (e) {
    var link = $(e.relatedTarget);
    $(this).find('img').attr('src', link.data('image'));
    $(this).find('.modal-title').text(link.data('title'));
    $(this).find('.caption').text(link.data('caption'));
});
